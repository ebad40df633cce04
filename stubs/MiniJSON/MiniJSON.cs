// Stand-in for MiniJSON (both MiniJSON.Json and MoPub's copy, MoPubInternal.ThirdParty.MiniJSON.Json):
// the same object shapes, parsed with System.Text.Json. Not MiniJSON itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null; null for bad text.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                // Here nesting deeper than 64 levels, the default limit in System.Text.Json,
                // throws JsonException, so Deserialize gives null. MiniJSON parses with its own
                // recursive parser, which sets no depth limit.
                using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                    return Convert(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var l = new List<object>();
                    foreach (var x in e.EnumerateArray()) l.Add(Convert(x));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    var n = e.GetRawText();
                    if (n.IndexOf('.') == -1 && n.IndexOf('E') == -1 && n.IndexOf('e') == -1)
                    {
                        long.TryParse(n, NumberStyles.Any, CultureInfo.InvariantCulture, out var i);
                        return i;
                    }
                    double.TryParse(n, NumberStyles.Any, CultureInfo.InvariantCulture, out var f);
                    return f;
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object value)
        {
            switch (value)
            {
                case null: sb.Append("null"); break;
                case string s: WriteString(sb, s); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case IList list:
                    sb.Append('[');
                    var first = true;
                    foreach (var x in list) { if (!first) sb.Append(','); first = false; Write(sb, x); }
                    sb.Append(']');
                    break;
                case IDictionary dict:
                    sb.Append('{');
                    var firstKey = true;
                    foreach (var k in dict.Keys)
                    {
                        if (!firstKey) sb.Append(',');
                        firstKey = false;
                        WriteString(sb, k.ToString());
                        sb.Append(':');
                        Write(sb, dict[k]);
                    }
                    sb.Append('}');
                    break;
                case char c: WriteString(sb, c.ToString()); break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case int _: case uint _: case long _: case sbyte _: case byte _: case short _: case ushort _: case ulong _:
                    sb.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture)); break;
                case double _: case decimal _:
                    sb.Append(System.Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture)); break;
                default: WriteString(sb, value.ToString()); break;
            }
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c >= 32 && c <= 126) sb.Append(c);
                        else sb.Append("\\u").Append(((int)c).ToString("x4"));
                        break;
                }
            }
            sb.Append('"');
        }
    }
}

namespace MoPubInternal.ThirdParty.MiniJSON
{
    /// <summary>MoPub's copy of MiniJSON: the same code.</summary>
    public static class Json
    {
        public static object Deserialize(string json) => global::MiniJSON.Json.Deserialize(json);
        public static string Serialize(object obj) => global::MiniJSON.Json.Serialize(obj);
    }
}
