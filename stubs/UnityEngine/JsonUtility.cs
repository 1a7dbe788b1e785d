// Stand-in for the engine's JsonUtility: JSON over the serialized fields (public, or private with [SerializeField]), enums as numbers, on System.Text.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Fields } },
        };

        // An object's members are its serialized fields, base class first; no properties. Objects are
        // made without running a constructor when there is no parameterless one.
        static void Fields(JsonTypeInfo info)
        {
            // Arrays, lists and dictionaries keep System.Text.Json's own handling here, so
            // dictionary fields are written and read, unlike Unity, which skips them.
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            Stack<Type> types = new Stack<Type>();
            for (Type t = info.Type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) types.Push(t);
            foreach (Type t in types)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // The field's type is not checked for [Serializable], so nested plain classes
                    // are written too, while Unity skips them.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = f.GetValue;
                    p.Set = f.SetValue;
                    info.Properties.Add(p);
                }
            Type type = info.Type;
            ConstructorInfo c = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (info.CreateObject == null && !type.IsValueType && !type.IsAbstract)
                info.CreateObject = c != null ? () => c.Invoke(null) : () => RuntimeHelpers.GetUninitializedObject(type);
        }

        public static string ToJson(object obj) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), s_Options); }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type) { return JsonSerializer.Deserialize(json, type, s_Options); }
    }
}
