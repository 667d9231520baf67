// Stand-in for the Unity engine: JsonUtility (Unity's field serialisation rules over System.Text.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// JSON to and from objects by Unity's serialisation rules: public fields and [SerializeField]
    /// non-public fields (base classes first), not static, readonly, [NonSerialized] or properties.
    /// Field types: primitives, enums (as numbers), strings, [Serializable] classes and structs,
    /// UnityEngine structs (Vector2, Color, ...), and arrays / List&lt;T&gt; of these. Other fields
    /// (UnityEngine.Object references, dictionaries, ...) are skipped. As in Unity, ToJson writes a
    /// null string as "", a null array or list as [] and a null nested object as its defaults.
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>Unity's serialisation depth limit: nested objects deeper than this are not written.</summary>
        private const int MaxDepth = 10;

        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>An object of type T read from json; null (default) for empty text.</summary>
        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        /// <summary>
        /// An object of the given type read from json: keys matching fields set them, the others
        /// are ignored, absent fields keep their initial values. Null for empty text;
        /// ArgumentException for malformed JSON or JSON that is not an object.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                object target = NewInstance(type);
                Populate(target, doc.RootElement);
                return target;
            }
        }

        /// <summary>The object's serialisable fields as JSON; "" for null.</summary>
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        /// <summary>The object's serialisable fields as JSON, indented by four spaces when prettyPrint.</summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            JsonWriterOptions options = new JsonWriterOptions
            {
                Indented = prettyPrint,
                IndentSize = 4,
                NewLine = "\n",
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            };
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    WriteObject(writer, obj, obj.GetType(), 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        // ---- field rules ----

        /// <summary>The serialisable fields of a type, base class fields first.</summary>
        private static FieldInfo[] FieldsOf(Type type)
        {
            lock (s_Fields)
            {
                FieldInfo[] cached;
                if (s_Fields.TryGetValue(type, out cached))
                {
                    return cached;
                }
                List<Type> chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                List<FieldInfo> fields = new List<FieldInfo>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(CompilerGeneratedAttribute), false))
                        {
                            continue;
                        }
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                        {
                            continue;
                        }
                        if (!IsSupported(f.FieldType, true))
                        {
                            continue;
                        }
                        fields.Add(f);
                    }
                }
                cached = fields.ToArray();
                s_Fields[type] = cached;
                return cached;
            }
        }

        /// <summary>Whether a field of this type is serialised (collections one level deep only).</summary>
        private static bool IsSupported(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (allowCollection && type.IsArray && type.GetArrayRank() == 1)
            {
                return IsSupported(type.GetElementType(), false);
            }
            if (allowCollection && IsList(type))
            {
                return IsSupported(type.GetGenericArguments()[0], false);
            }
            if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition || type.IsArray || type.IsPointer)
            {
                return false;
            }
            if (type.IsValueType && type.Namespace == "UnityEngine")
            {
                return true;
            }
            if (type.Assembly == typeof(object).Assembly)
            {
                // Framework types (Dictionary, HashSet, ...) are not serialised, as in Unity.
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static object NewInstance(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- writing ----

        private static void WriteObject(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            writer.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (FieldInfo f in FieldsOf(type))
                {
                    writer.WritePropertyName(f.Name);
                    WriteValue(writer, f.GetValue(obj), f.FieldType, depth);
                }
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? string.Empty);
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(float))
            {
                writer.WriteNumberValue((float)value);
            }
            else if (type == typeof(double))
            {
                writer.WriteNumberValue((double)value);
            }
            else if (type == typeof(ulong))
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (type == typeof(char))
            {
                writer.WriteNumberValue((char)value);
            }
            else if (type.IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type.IsArray || IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, item, element, depth);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, value ?? NewInstance(type), type, depth + 1);
            }
        }

        // ---- reading ----

        /// <summary>Sets the fields of target named by the keys of the JSON object.</summary>
        private static void Populate(object target, JsonElement element)
        {
            FieldInfo[] fields = FieldsOf(target.GetType());
            foreach (JsonProperty property in element.EnumerateObject())
            {
                foreach (FieldInfo f in fields)
                {
                    if (f.Name != property.Name)
                    {
                        continue;
                    }
                    object value;
                    if (TryRead(property.Value, f.FieldType, out value))
                    {
                        f.SetValue(target, value);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Converts a JSON value to the field type; false (field left as it is) when the kinds do not
        /// match. JSON null gives the type's default.
        /// </summary>
        private static bool TryRead(JsonElement json, Type type, out object value)
        {
            value = null;
            if (json.ValueKind == JsonValueKind.Null)
            {
                value = type.IsValueType ? Activator.CreateInstance(type) : null;
                return true;
            }
            if (type == typeof(string))
            {
                if (json.ValueKind != JsonValueKind.String)
                {
                    return false;
                }
                value = json.GetString();
                return true;
            }
            if (type == typeof(bool))
            {
                if (json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False)
                {
                    value = json.GetBoolean();
                    return true;
                }
                if (json.ValueKind == JsonValueKind.Number)
                {
                    value = json.GetDouble() != 0;
                    return true;
                }
                return false;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                if (json.ValueKind != JsonValueKind.Number)
                {
                    return false;
                }
                Type numeric = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
                object number;
                if (numeric == typeof(float))
                {
                    number = (float)json.GetDouble();
                }
                else if (numeric == typeof(double))
                {
                    number = json.GetDouble();
                }
                else
                {
                    long whole;
                    if (!json.TryGetInt64(out whole))
                    {
                        whole = (long)Math.Round(json.GetDouble());
                    }
                    number = numeric == typeof(ulong) ? (object)unchecked((ulong)whole) : Convert.ChangeType(unchecked(whole), numeric);
                }
                value = type.IsEnum ? Enum.ToObject(type, number) : number;
                return true;
            }
            if (type.IsArray || IsList(type))
            {
                if (json.ValueKind != JsonValueKind.Array)
                {
                    return false;
                }
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in json.EnumerateArray())
                {
                    object itemValue;
                    if (!TryRead(item, element, out itemValue))
                    {
                        itemValue = element.IsValueType ? Activator.CreateInstance(element) : null;
                    }
                    items.Add(itemValue);
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    items.CopyTo(array, 0);
                    value = array;
                }
                else
                {
                    value = items;
                }
                return true;
            }
            if (json.ValueKind != JsonValueKind.Object)
            {
                return false;
            }
            // Nested objects are read into a new instance (field initialisers run), as Unity does.
            object nested = NewInstance(type);
            Populate(nested, json);
            value = nested;
            return true;
        }
    }
}
