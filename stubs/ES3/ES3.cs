// Stand-in for Easy Save 3's ES3 class: a small working replacement. Each path is one JSON file (a relative path
// lies under Application.persistentDataPath, an absolute one stays), holding one entry per key with its type name
// and its value written by Newtonsoft.Json. Objects are written as Unity serializes them: public fields and
// [SerializeField] fields, no properties; UnityEngine.Object references are kept by reference for the run.
// Every Save reads the file, changes its key and writes the file back; every Load reads the file again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

public static class ES3
{
    private const string TypeField = "__type";
    private const string ValueField = "value";

    private static readonly JsonSerializer Serializer = new JsonSerializer
    {
        TypeNameHandling = TypeNameHandling.Auto,
        TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
        ContractResolver = new UnityFieldsResolver(),
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        DateParseHandling = DateParseHandling.None,
        FloatParseHandling = FloatParseHandling.Double,
        Converters = { new ObjectReferenceConverter(), new PairListDictionaryConverter() },
    };

    public static void Save<T>(string key, T value, string filePath)
    {
        // Every call here reads and writes a plain JSON file at this path. Easy Save instead
        // applies its default settings, which can encrypt, compress or cache the data.
        string path = FullPath(filePath);
        JObject root = File.Exists(path) ? ReadFile(path) : new JObject();

        var writer = new JTokenWriter();
        Serializer.Serialize(writer, value, typeof(T));
        root[key] = new JObject
        {
            [TypeField] = TypeName(typeof(T)),
            [ValueField] = writer.Token ?? JValue.CreateNull(),
        };

        string folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
        File.WriteAllText(path, root.ToString(Formatting.Indented), new UTF8Encoding(false));
    }

    public static T Load<T>(string key, string filePath)
    {
        string path = FullPath(filePath);
        if (!File.Exists(path))
            throw new FileNotFoundException($"ES3: the file \"{path}\" does not exist.", path);
        JObject root = ReadFile(path);
        if (!root.TryGetValue(key, out JToken entry))
            throw new KeyNotFoundException($"ES3: the key \"{key}\" is not in the file \"{path}\".");
        return ReadEntry<T>(key, entry, path);
    }

    public static bool KeyExists(string key, string filePath)
    {
        string path = FullPath(filePath);
        return File.Exists(path) && ReadFile(path).ContainsKey(key);
    }

    public static void DeleteKey(string key, string filePath)
    {
        string path = FullPath(filePath);
        if (!File.Exists(path)) return;
        JObject root = ReadFile(path);
        if (!root.Remove(key)) return;
        File.WriteAllText(path, root.ToString(Formatting.Indented), new UTF8Encoding(false));
    }

    public static bool FileExists(string filePath)
    {
        return File.Exists(FullPath(filePath));
    }

    public static void DeleteFile(string filePath)
    {
        string path = FullPath(filePath);
        if (File.Exists(path)) File.Delete(path);
    }

    /// <summary>Copies the file over the new path (replacing a file already there); a missing source throws.</summary>
    public static void CopyFile(string oldFilePath, string newFilePath)
    {
        string from = FullPath(oldFilePath);
        string to = FullPath(newFilePath);
        if (!File.Exists(from))
            throw new FileNotFoundException($"ES3: the file \"{from}\" does not exist.", from);
        string folder = Path.GetDirectoryName(to);
        if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
        File.Copy(from, to, true);
    }

    private static string FullPath(string filePath)
    {
        return Path.Combine(UnityEngine.Application.persistentDataPath, filePath);
    }

    /// <summary>Reads the whole file as one JSON object; anything else (broken or empty file) throws FormatException.</summary>
    private static JObject ReadFile(string path)
    {
        string text = File.ReadAllText(path);
        try
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
            {
                JToken token = JToken.ReadFrom(reader);
                while (reader.Read())
                    if (reader.TokenType != JsonToken.Comment)
                        throw new JsonReaderException("content after the end of the object");
                if (token is JObject root) return root;
            }
        }
        catch (JsonReaderException e)
        {
            throw new FormatException($"ES3: the file \"{path}\" is not a valid save file ({e.Message}).", e);
        }
        throw new FormatException($"ES3: the file \"{path}\" is not a valid save file (no JSON object).");
    }

    private static T ReadEntry<T>(string key, JToken entry, string path)
    {
        if (!(entry is JObject obj) || !obj.TryGetValue(ValueField, out JToken value))
            throw new FormatException($"ES3: the key \"{key}\" in \"{path}\" holds no value.");
        Type type = typeof(T);
        string storedName = (string)obj[TypeField];
        Type stored = storedName == null ? null : Type.GetType(storedName, false);
        if (stored != null && type.IsAssignableFrom(stored)) type = stored;
        return (T)value.ToObject(type, Serializer);
    }

    private static string TypeName(Type type)
    {
        return type.FullName + ", " + type.Assembly.GetName().Name;
    }

    /// <summary>Unity's rules: instance fields that are public or [SerializeField] (every field of a type marked
    /// [JsonObject(MemberSerialization.Fields)]), not readonly, not [NonSerialized], not delegates, base classes
    /// included; no properties. A class without a parameterless constructor is created
    /// without running one, as Unity and Easy Save do.</summary>
    private sealed class UnityFieldsResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var properties = new List<JsonProperty>();
            var names = new HashSet<string>();
            bool allFields = memberSerialization == MemberSerialization.Fields;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized) continue;
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
                    if (!field.IsPublic && !allFields && !field.IsDefined(typeof(UnityEngine.SerializeField), true)) continue;
                    if (!names.Add(field.Name)) continue;
                    JsonProperty property = CreateProperty(field, memberSerialization);
                    property.Readable = true;
                    property.Writable = true;
                    properties.Add(property);
                }
            }
            return properties;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (!objectType.IsValueType && !objectType.IsAbstract && !objectType.IsInterface
                && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
            }
            return contract;
        }
    }

    /// <summary>A UnityEngine.Object (component, asset) is written as a reference id, as Easy Save does; loading gives
    /// back the same object while it still lives in this run, else null.</summary>
    private sealed class ObjectReferenceConverter : JsonConverter
    {
        private const string RefField = "_ES3Ref";
        private static readonly ConditionalWeakTable<UnityEngine.Object, object> Ids = new ConditionalWeakTable<UnityEngine.Object, object>();
        private static readonly Dictionary<long, WeakReference<UnityEngine.Object>> Objects = new Dictionary<long, WeakReference<UnityEngine.Object>>();
        private static long lastId;

        public override bool CanConvert(Type objectType)
        {
            return typeof(UnityEngine.Object).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var obj = (UnityEngine.Object)value;
            if (obj == null) { writer.WriteNull(); return; }
            long id;
            lock (Objects)
            {
                if (Ids.TryGetValue(obj, out object boxed)) id = (long)boxed;
                else
                {
                    // Ids count up from 1 in each run and live only in memory, so a saved id means
                    // nothing in a later run. Easy Save keeps its reference ids in a reference
                    // manager in the scene, so they hold across sessions.
                    id = ++lastId;
                    Ids.Add(obj, id);
                    Objects[id] = new WeakReference<UnityEngine.Object>(obj);
                }
            }
            writer.WriteStartObject();
            writer.WritePropertyName(RefField);
            writer.WriteValue(id.ToString());
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (!(token is JObject obj) || !long.TryParse((string)obj[RefField], out long id)) return null;
            UnityEngine.Object found;
            lock (Objects)
            {
                if (!Objects.TryGetValue(id, out WeakReference<UnityEngine.Object> weak) || !weak.TryGetTarget(out found)) return null;
            }
            return found != null && objectType.IsInstanceOfType(found) ? found : null;
        }
    }

    /// <summary>A dictionary whose key is not a string, number or enum (e.g. Vector2Int) is written as a list of
    /// key/value pairs, since a JSON property name cannot hold it.</summary>
    private sealed class PairListDictionaryConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return KeyValueTypes(objectType, out Type key, out _) && !IsPlainKey(key);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            KeyValueTypes(value.GetType(), out Type keyType, out Type valueType);
            writer.WriteStartArray();
            foreach (DictionaryEntry pair in (IDictionary)value)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("key");
                serializer.Serialize(writer, pair.Key, keyType);
                writer.WritePropertyName("value");
                serializer.Serialize(writer, pair.Value, valueType);
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Null) return null;
            KeyValueTypes(objectType, out Type keyType, out Type valueType);
            var dictionary = (IDictionary)Activator.CreateInstance(objectType);
            foreach (JToken pair in (JArray)token)
                dictionary[pair["key"].ToObject(keyType, serializer)] = pair["value"]?.ToObject(valueType, serializer);
            return dictionary;
        }

        private static bool KeyValueTypes(Type type, out Type key, out Type value)
        {
            key = value = null;
            if (!typeof(IDictionary).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract) return false;
            foreach (Type i in type.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                {
                    Type[] args = i.GetGenericArguments();
                    key = args[0];
                    value = args[1];
                    return true;
                }
            }
            return false;
        }

        private static bool IsPlainKey(Type key)
        {
            return key == typeof(string) || key.IsPrimitive || key.IsEnum || key == typeof(decimal) || key == typeof(Guid);
        }
    }
}
