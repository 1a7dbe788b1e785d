// Stand-in for the rest of the SimpleJson library (its fragment is src/SimpleJson): DeserializeObject into JsonObject/JsonArray on System.Text.Json, and the reflection cache types the fragment names.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJson
{
    public class JsonObject : Dictionary<string, object> { }
    public class JsonArray : List<object> { }

    public static class SimpleJson
    {
        // Objects become JsonObject, arrays JsonArray, numbers long or double.
        public static object DeserializeObject(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject o = new JsonObject();
                    foreach (JsonProperty p in e.EnumerateObject()) o[p.Name] = Read(p.Value);
                    return o;
                case JsonValueKind.Array:
                    JsonArray a = new JsonArray();
                    foreach (JsonElement i in e.EnumerateArray()) a.Add(Read(i));
                    return a;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }

    namespace Reflection
    {
        public class SafeDictionary<TKey, TValue> : Dictionary<TKey, TValue> { }

        public class CacheResolver
        {
            public class MemberMap { }
        }
    }
}
