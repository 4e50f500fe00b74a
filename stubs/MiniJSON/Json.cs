// Stand-in for MiniJSON's Json (Deserialize/Serialize), in ZalreLia.Utilities where the studio's plugin set
// keeps it: its only callers (ZalreLia.AdMediation) import that namespace and no other that could hold it.
// Parsing hands on to Newtonsoft.Json; the result has MiniJSON's shapes: Dictionary<string, object>,
// List<object>, string, long, double, bool or null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalreLia.Utilities
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
                    return ToPlain(JToken.ReadFrom(reader));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            return ToToken(obj).ToString(Formatting.None);
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = ToPlain(p.Value);
                    return dict;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (JToken item in (JArray)token) list.Add(ToPlain(item));
                    return list;
                case JTokenType.Integer:
                    return Convert.ToInt64(((JValue)token).Value, CultureInfo.InvariantCulture);
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }

        private static JToken ToToken(object value)
        {
            switch (value)
            {
                case null: return JValue.CreateNull();
                case string s: return new JValue(s);
                case bool b: return new JValue(b);
                case char c: return new JValue(c.ToString());
                case IDictionary dict:
                    var obj = new JObject();
                    foreach (DictionaryEntry e in dict) obj[e.Key.ToString()] = ToToken(e.Value);
                    return obj;
                case IList list:
                    var arr = new JArray();
                    foreach (object item in list) arr.Add(ToToken(item));
                    return arr;
                case float f: return new JValue(f);
                case double d: return new JValue(d);
                case decimal m: return new JValue((double)m);
                case sbyte or byte or short or ushort or int or uint or long or ulong:
                    return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                default: return new JValue(value.ToString());
            }
        }
    }
}
