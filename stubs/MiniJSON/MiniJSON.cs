// Stand-in for MiniJSON (MiniJSON.Json.Deserialize): text to plain values — objects as Dictionary<string, object>
// in key order, arrays as List<object>, integers as long, other numbers as double; null for text that does not
// parse. Parsing is handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                    return reader.Read() ? ReadValue(reader) : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ReadValue(JsonTextReader r)
        {
            switch (r.TokenType)
            {
                case JsonToken.StartObject:
                    var dict = new Dictionary<string, object>();
                    while (r.Read() && r.TokenType != JsonToken.EndObject)
                    {
                        string name = (string)r.Value;
                        r.Read();
                        dict[name] = ReadValue(r);
                    }
                    return dict;
                case JsonToken.StartArray:
                    var list = new List<object>();
                    while (r.Read() && r.TokenType != JsonToken.EndArray) list.Add(ReadValue(r));
                    return list;
                case JsonToken.Integer:
                    return r.Value is long ? r.Value : (object)System.Convert.ToDouble(r.Value, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return r.Value;
            }
        }
    }
}
