// Stands in for the Prime31 plugin helpers: Json.encode (public fields to JSON), JsonFormatter.prettyPrint,
// string.dictionaryFromJson() and Utils.logObject, on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Prime31
{
    public static class Json
    {
        /// The object's public fields (nested objects, lists and dictionaries too) as JSON text.
        public static string encode(object obj)
        {
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) Write(w, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static void Write(Utf8JsonWriter w, object v, int depth)
        {
            if (v == null || depth > 32) { w.WriteNullValue(); return; }
            switch (v)
            {
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case char c: w.WriteStringValue(c.ToString()); return;
                case Enum e: w.WriteStringValue(e.ToString()); return;
                case float f: w.WriteNumberValue(f); return;
                case double d: w.WriteNumberValue(d); return;
                case decimal m: w.WriteNumberValue(m); return;
                case IConvertible n when v.GetType().IsPrimitive: w.WriteNumberValue(n.ToInt64(null)); return;
                case UnityEngine.Object o: w.WriteStringValue(o.name); return;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry kv in dict) { w.WritePropertyName(kv.Key.ToString()); Write(w, kv.Value, depth + 1); }
                    w.WriteEndObject();
                    return;
                case IEnumerable list:
                    w.WriteStartArray();
                    foreach (var item in list) Write(w, item, depth + 1);
                    w.WriteEndArray();
                    return;
            }
            w.WriteStartObject();
            foreach (var field in v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                w.WritePropertyName(field.Name);
                Write(w, field.GetValue(v), depth + 1);
            }
            w.WriteEndObject();
        }
    }

    public static class JsonFormatter
    {
        /// Indented JSON, or null when the text is not JSON.
        public static string prettyPrint(string json)
        {
            if (json == null) return null;
            try
            {
                using (var doc = JsonDocument.Parse(json))
                    return JsonSerializer.Serialize(doc.RootElement, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            }
            catch (JsonException) { return null; }
        }
    }

    public static class StringExtensions
    {
        public static Dictionary<string, object> dictionaryFromJson(this string json)
        {
            return Facebook.MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
        }
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            UnityEngine.Debug.Log(JsonFormatter.prettyPrint(Json.encode(obj)));
        }
    }
}
