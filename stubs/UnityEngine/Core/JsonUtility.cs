// Stand-in for UnityEngine (Unity engine core): JsonUtility, Unity's JSON of serialized fields.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// JSON of the fields Unity serializes (enums as numbers; engine object references left out).
    /// Missing keys keep the field's value, unknown keys are ignored.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            var buffer = new ArrayBufferWriter<byte>();
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var writer = new Utf8JsonWriter(buffer, options))
            {
                WriteObject(writer, obj, obj.GetType(), 0);
            }
            return Encoding.UTF8.GetString(buffer.WrittenSpan);
        }

        /// <summary>A new T from the JSON; an empty or null string gives default(T).</summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            // Any T is created here, including types derived from Object; Unity's FromJson takes
            // only plain classes and structs and sends MonoBehaviour and ScriptableObject types to
            // FromJsonOverwrite instead.
            object instance = Engine.New(typeof(T));
            using (JsonDocument doc = Parse(json))
            {
                ReadObject(doc.RootElement, instance, typeof(T), 0);
            }
            return (T)instance;
        }

        /// <summary>Sets the object's serialized fields from the JSON (also for MonoBehaviours and ScriptableObjects).</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            using (JsonDocument doc = Parse(json))
            {
                ReadObject(doc.RootElement, objectToOverwrite, objectToOverwrite.GetType(), 0);
            }
        }

        private static JsonDocument Parse(string json)
        {
            return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
        }

        private static IEnumerable<FieldInfo> DataFields(Type type)
        {
            foreach (FieldInfo f in Engine.SerializedFields(type))
            {
                if (!typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    yield return f;
                }
            }
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            writer.WriteStartObject();
            foreach (FieldInfo f in DataFields(type))
            {
                writer.WritePropertyName(f.Name);
                WriteValue(writer, f.GetValue(obj), f.FieldType, depth + 1);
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
            else if (type.IsEnum || type.IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IList)value)
                    {
                        WriteValue(writer, item, element, depth + 1);
                    }
                }
                writer.WriteEndArray();
            }
            else if (depth < 10)
            {
                WriteObject(writer, value ?? Engine.New(type), type, depth);
            }
            else
            {
                writer.WriteNullValue();
            }
        }

        private static void ReadObject(JsonElement element, object target, Type type, int depth)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            foreach (FieldInfo f in DataFields(type))
            {
                JsonElement value;
                if (element.TryGetProperty(f.Name, out value))
                {
                    f.SetValue(target, ReadValue(value, f.FieldType, depth + 1));
                }
            }
        }

        private static object ReadValue(JsonElement element, Type type, int depth)
        {
            if (element.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return element.GetString();
            }
            if (type == typeof(bool))
            {
                return element.GetBoolean();
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, element.GetInt64());
            }
            if (type == typeof(float) || type == typeof(double))
            {
                return Convert.ChangeType(element.GetDouble(), type);
            }
            if (type == typeof(ulong))
            {
                return element.GetUInt64();
            }
            if (type.IsPrimitive)
            {
                long number;
                return Convert.ChangeType(element.TryGetInt64(out number) ? number : (long)element.GetDouble(), type);
            }
            if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                if (element.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        items.Add(ReadValue(item, itemType, depth + 1));
                    }
                }
                if (!type.IsArray)
                {
                    return items;
                }
                Array array = Array.CreateInstance(itemType, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            object instance = Engine.New(type);
            if (depth < 10)
            {
                ReadObject(element, instance, type, depth);
            }
            return instance;
        }
    }
}
