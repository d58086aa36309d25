// Stand-in for the Unity engine (UnityEngine): PlayerPrefs (a JSON file) and JsonUtility (on System.Text.Json)
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> s_Ints = new Dictionary<string, int>();
        static readonly Dictionary<string, string> s_Strings = new Dictionary<string, string>();
        static string s_FilePath;

        // Stand-in-only: setting it loads that file (or starts empty); Save writes it.
        public static string FilePath
        {
            get { return s_FilePath; }
            set
            {
                s_FilePath = value;
                s_Ints.Clear(); s_Strings.Clear();
                if (value == null || !File.Exists(value)) return;
                JsonNode root = JsonNode.Parse(File.ReadAllText(value));
                foreach (var p in root["ints"].AsObject()) s_Ints[p.Key] = p.Value.GetValue<int>();
                foreach (var p in root["strings"].AsObject()) s_Strings[p.Key] = p.Value.GetValue<string>();
            }
        }

        public static void Save()
        {
            // Without a FilePath, Save writes nothing and the values live only in memory; Unity's
            // Save writes them to the platform's preference store.
            if (s_FilePath == null) return;
            var root = new JsonObject
            {
                ["ints"] = JsonSerializer.SerializeToNode(s_Ints),
                ["strings"] = JsonSerializer.SerializeToNode(s_Strings)
            };
            File.WriteAllText(s_FilePath, root.ToJsonString());
        }

        static void Remove(string key) { s_Ints.Remove(key); s_Strings.Remove(key); }

        public static void SetInt(string key, int value) { Remove(key); s_Ints[key] = value; }
        public static void SetString(string key, string value) { Remove(key); s_Strings[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return s_Ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return s_Strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { return s_Ints.ContainsKey(key) || s_Strings.ContainsKey(key); }
        public static void DeleteKey(string key) { Remove(key); }
        public static void DeleteAll() { s_Ints.Clear(); s_Strings.Clear(); }
    }

    // Public and [SerializeField] fields (not properties); enums as numbers; null strings, arrays and classes written empty.
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            return Write(obj, obj.GetType()).ToJsonString();
        }

        public static T FromJson<T>(string json)
        {
            // Any type is created here, including a UnityEngine.Object subclass; Unity's FromJson
            // rejects MonoBehaviour and ScriptableObject types, which have to go through
            // FromJsonOverwrite.
            object o = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, o);
            return (T)o;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            ReadFields(JsonNode.Parse(json) as JsonObject, objectToOverwrite);
        }

        static JsonNode Write(object v, Type t)
        {
            if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
            if (t.IsPrimitive) return JsonSerializer.SerializeToNode(v, t);
            if (typeof(Object).IsAssignableFrom(t))
                return new JsonObject { ["instanceID"] = v is Object uo && uo ? uo.GetInstanceID() : 0 };
            if (t.IsArray || v is IList || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var arr = new JsonArray();
                if (v != null) foreach (object e in (IEnumerable)v) arr.Add(Write(e, et));
                return arr;
            }
            if (v == null) v = Activator.CreateInstance(t, true);
            var o = new JsonObject();
            foreach (FieldInfo f in Fields(t)) o[f.Name] = Write(f.GetValue(v), f.FieldType);
            return o;
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type ct in chain)
                foreach (FieldInfo f in Object.SerializedFields(ct)) yield return f;
        }

        static void ReadFields(JsonObject o, object target)
        {
            if (o == null) return;
            foreach (FieldInfo f in Fields(target.GetType()))
                if (o.TryGetPropertyValue(f.Name, out JsonNode n) && n != null && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(target, Read(n, f.FieldType, f.GetValue(target)));
        }

        static object Read(JsonNode n, Type t, object existing)
        {
            if (t == typeof(string)) return n.GetValue<JsonElement>().ToString();
            if (t.IsEnum) return Enum.ToObject(t, n.GetValue<JsonElement>().GetInt64());
            if (t.IsPrimitive) return n.GetValue<JsonElement>().Deserialize(t);
            if (t.IsArray)
            {
                JsonArray a = n.AsArray();
                Array r = Array.CreateInstance(t.GetElementType(), a.Count);
                for (int i = 0; i < a.Count; i++) r.SetValue(Read(a[i], t.GetElementType(), null), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonNode e in n.AsArray()) list.Add(Read(e, t.GetGenericArguments()[0], null));
                return list;
            }
            object target = existing ?? Activator.CreateInstance(t, true);
            ReadFields(n as JsonObject, target);
            return target;
        }
    }
}
