// Stand-in for Unity's UnityEngine.JsonUtility: hands on to Newtonsoft.Json with Unity's rules: public fields and
// [SerializeField] private fields are written, properties, [NonSerialized] fields, dictionaries and references to
// Unity objects are not.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// The nested resolver settles which fields are serialized: it lists them base class first and
    /// marks each one readable and writable, so private [SerializeField] fields round-trip.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonConvert.DeserializeObject(json, type, s_Settings);
        }

        // Unity's serialization rules, as a Newtonsoft contract resolver.
        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Unity's own value types (Vector3, Color, Rect, ...) carry their layout.
                if (objectType.IsValueType && objectType.Namespace == "UnityEngine") return base.GetSerializableMembers(objectType);
                var members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    var own = new List<MemberInfo>();
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Public readonly fields pass this check, so they are written and read
                        // back, whereas Unity's JsonUtility skips readonly fields.
                        if (f.IsDefined(typeof(NonSerializedAttribute), false) || (f.IsInitOnly && !f.IsPublic)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (typeof(Object).IsAssignableFrom(f.FieldType) || typeof(IDictionary).IsAssignableFrom(f.FieldType)) continue;
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        own.Add(f);
                    }
                    members.InsertRange(0, own);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }
    }
}
