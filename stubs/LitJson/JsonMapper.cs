// Stand-in for LitJson's JsonMapper (the game also had a renamed copy, LitJson1; its users now point here).
// Maps public fields and properties to and from JSON, handing on to Newtonsoft.Json with LitJson's ways:
// a member read from JSON replaces what the constructor put there, byte[] is an array of numbers, and a
// number read into an `object` comes back as int (long if larger, double if it has a fraction).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public static class JsonMapper
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters = { new ByteArrayConverter(), new PlainObjectConverter() }
        };

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Settings);
        }

        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        private sealed class ByteArrayConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return objectType == typeof(byte[]); }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartArray();
                foreach (byte b in (byte[])value) writer.WriteValue((int)b);
                writer.WriteEndArray();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type == JTokenType.Null) return null;
                if (token.Type == JTokenType.String) return Convert.FromBase64String((string)token);
                return token.ToObject<List<byte>>().ToArray();
            }
        }

        private sealed class PlainObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return objectType == typeof(object); }
            public override bool CanWrite { get { return false; } }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return ToPlain(JToken.Load(reader));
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
                        object n = ((JValue)token).Value;
                        if (n is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
                        return n;
                    case JTokenType.Null:
                    case JTokenType.Undefined:
                        return null;
                    default:
                        return ((JValue)token).Value;
                }
            }
        }
    }
}
