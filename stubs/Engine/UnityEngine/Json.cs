// Stand-in for UnityEngine's JsonUtility (Unity's serialization rules over Newtonsoft.Json); engine not available here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, UnityJson.Settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, UnityJson.Settings);
    }

    // Unity's rules: instance fields that are public or [SerializeField], not [NonSerialized]/readonly,
    // of serializable types; no properties. Object-typed fields hold a Resources path (a string).
    sealed class UnityJson : DefaultContractResolver
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityJson(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        static readonly RefConverter Ref = new RefConverter();

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization ms)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            var props = new List<JsonProperty>();
            foreach (var f in chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || !Serializable(f.FieldType, true)) continue;
                var p = CreateProperty(f, ms);
                p.Readable = p.Writable = true;
                if (IsRef(f.FieldType)) p.Converter = Ref;
                else if (IsRef(Element(f.FieldType))) p.ItemConverter = Ref;
                props.Add(p);
            }
            return props;
        }

        static bool IsRef(Type t) => t != null && typeof(Object).IsAssignableFrom(t);

        static Type Element(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Serializable(Type t, bool allowList)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || IsRef(t)) return true;
            if (Element(t) is Type e) return allowList && Serializable(e, false);
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        /// <summary>
        /// Object references are written as null, and read back only from a JSON string, which is
        /// loaded as a path through Resources.Load; Unity's JsonUtility writes such a reference as
        /// an instance ID instead.
        /// </summary>
        sealed class RefConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => true;
            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s)
            {
                var tok = JToken.Load(reader);
                return tok.Type == JTokenType.String ? Resources.Load((string)tok, t) : null;
            }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer s) => writer.WriteNull();
        }
    }
}
