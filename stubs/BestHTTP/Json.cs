// Stand-in for BestHTTP's BestHTTP.JSON.Json (BestHTTP plugin): decodes to Dictionary<string, object>, List<object>, double, string, bool and null, and encodes them back, handing on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace BestHTTP.JSON
{
    public static class Json
    {
        public static object Decode(string json)
        {
            return JsonShapes.Decode(json, false);
        }

        public static string Encode(object json)
        {
            return JsonShapes.Encode(json);
        }
    }
}

namespace BestHTTP
{
    // The plain object shapes that MiniJSON-style callers expect, shared by BestHTTP.JSON and MiniJSONV.
    internal static class JsonShapes
    {
        private static readonly JsonDocumentOptions s_ReadOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        private static readonly JsonWriterOptions s_WriteOptions = new JsonWriterOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        // Invalid or empty text gives null, as the plugins' own parsers do.
        internal static object Decode(string json, bool wholeNumbersAsLong)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, s_ReadOptions))
                {
                    return ToObject(doc.RootElement, wholeNumbersAsLong);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ToObject(JsonElement e, bool wholeNumbersAsLong)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        dict[p.Name] = ToObject(p.Value, wholeNumbersAsLong);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(ToObject(item, wholeNumbersAsLong));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long whole;
                    if (wholeNumbersAsLong && e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out whole))
                    {
                        return whole;
                    }
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        internal static string Encode(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, s_WriteOptions))
                {
                    Write(writer, value);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void Write(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    return;
                case string s:
                    writer.WriteStringValue(s);
                    return;
                case bool b:
                    writer.WriteBooleanValue(b);
                    return;
                case char c:
                    writer.WriteStringValue(c.ToString());
                    return;
                case Enum en:
                    writer.WriteStringValue(en.ToString());
                    return;
                case double d when double.IsFinite(d):
                    writer.WriteNumberValue(d);
                    return;
                case float f when float.IsFinite(f):
                    writer.WriteNumberValue(f);
                    return;
                case double _:
                case float _:
                    writer.WriteNullValue();
                    return;
                case decimal m:
                    writer.WriteNumberValue(m);
                    return;
                case ulong ul:
                    writer.WriteNumberValue(ul);
                    return;
                case sbyte _:
                case byte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                    writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    return;
                case IDictionary dict:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        Write(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    return;
                case IEnumerable items:
                    writer.WriteStartArray();
                    foreach (object item in items)
                    {
                        Write(writer, item);
                    }
                    writer.WriteEndArray();
                    return;
                default:
                    writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    return;
            }
        }
    }
}
