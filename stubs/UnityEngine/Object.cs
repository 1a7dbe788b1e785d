// Stand-in for the engine's UnityEngine.Object: names, null-equality after destruction, Instantiate and Destroy.
using System;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        string m_Name = "";
        internal bool m_Destroyed;
        public HideFlags hideFlags;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.m_Destroyed, bn = ReferenceEquals(b, null) || b.m_Destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && m_Destroyed); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Engine.DestroyLater(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (obj != null) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Given a child, this stub keeps its whole root across loads, while Unity applies
            // DontDestroyOnLoad only to root objects and warns for a child.
            if (go != null) go.transform.root.gameObject.MoveToScene(Scene.DontDestroy);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static Object Instantiate(Object original) { return Instantiate(original, null, false); }
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) return Clone.ShallowAsset(original);
            GameObject copy = Clone.Tree(go, parent, worldPositionStays);
            if (original is GameObject) return copy;
            return copy.GetComponents<Component>()[Array.IndexOf(go.GetComponents<Component>(), original)];
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object o = Instantiate(original);
            Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
            // Position and rotation are set only after Instantiate has already woken the clone, so
            // its Awake and OnEnable still see the source's transform, unlike Unity, where they
            // see the new pose.
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }
    }

    // Deep copy of an object tree for Instantiate: serialized fields are copied, references inside the tree remapped.
    static class Clone
    {
        internal static Object ShallowAsset(Object o)
        {
            Object c = (Object)Activator.CreateInstance(o.GetType(), true);
            // Every instance field is copied by reference here, serialized or not, so the clone
            // shares the source's arrays and objects, while Unity's copy of an asset is built from
            // its serialized data only.
            foreach (FieldInfo f in Fields(o.GetType(), false)) f.SetValue(c, f.GetValue(o));
            c.name = o.name + "(Clone)";
            return c;
        }

        internal static GameObject Tree(GameObject src, Transform parent, bool worldPositionStays)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyObjects(src, map);
            copy.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> p in map)
                if (p.Key is Component && !(p.Key is Transform))
                    CopyFields(p.Key, p.Value, map);
            copy.transform.CopyLocal(src.transform);
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            copy.MoveToScene(parent != null ? parent.gameObject.scene : Engine.ActiveSceneForNew());
            copy.AwakeTree();
            return copy;
        }

        static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag; go.layer = src.layer;
            map[src] = go; map[src.transform] = go.transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform) { if (c is RectTransform) go.UseRectTransform(); map[c] = go.transform; continue; }
                Component n = go.AddComponentNoAwake(c.GetType());
                if (c is Behaviour) ((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
                map[c] = n;
            }
            if (src.transform is RectTransform) ((RectTransform)go.transform).CopyRect((RectTransform)src.transform);
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CopyObjects(child.gameObject, map);
                cc.transform.CopyLocal(child);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        internal static IEnumerable<FieldInfo> Fields(Type t, bool serializedOnly)
        {
            for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!serializedOnly || IsSerialized(f)) yield return f;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            Type t = f.FieldType;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return true;
            if (t.IsGenericType) return false;
            // Any struct counts as serialized here, with or without [Serializable], while Unity
            // needs that attribute on a custom struct.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || t.IsValueType
                || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false) || typeof(Events.UnityEventBase).IsAssignableFrom(t);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType(), true))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object) { Object o; return map.TryGetValue((Object)v, out o) ? o : v; }
            Type t = v.GetType();
            // Structs are returned whole, so Object references inside them still point into the
            // source tree, while Unity remaps references to the copied hierarchy there too.
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Events.UnityEventBase)
            {
                Events.UnityEventBase e = (Events.UnityEventBase)Activator.CreateInstance(t);
                foreach (Delegate d in ((Events.UnityEventBase)v).m_Persistent)
                {
                    Object target = d.Target as Object, mapped;
                    Delegate c = target != null && map.TryGetValue(target, out mapped) ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d;
                    e.m_Calls.Add(c); e.m_Persistent.Add(c);
                }
                return e;
            }
            if (v is Array)
            {
                Array a = (Array)v, c = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map), i);
                return c;
            }
            if (v is IList)
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) l.Add(CopyValue(e, map));
                return l;
            }
            object n = Activator.CreateInstance(t, true);
            CopyFields(v, n, map);
            return n;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
