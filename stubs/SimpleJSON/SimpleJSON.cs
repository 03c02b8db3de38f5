// Stand-in for the SimpleJSON library (JSONNode, JSONClass, JSONArray, JSONData) as GDKLink and Render use it:
// builds nodes, writes them as compact JSON and parses text (parsing handed on to Newtonsoft.Json).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        internal abstract void Write(StringBuilder sb);

        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

        public static JSONNode Parse(string text)
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(text)) { DateParseHandling = DateParseHandling.None })
                return FromToken(JToken.ReadFrom(reader));
        }

        static JSONNode FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new JSONClass();
                    foreach (var p in ((JObject)token).Properties()) obj[p.Name] = FromToken(p.Value);
                    return obj;
                case JTokenType.Array:
                    var arr = new JSONArray();
                    foreach (var item in (JArray)token) arr.Add(FromToken(item));
                    return arr;
                case JTokenType.Null:
                    return null;
                default:
                    return new JSONData(((JValue)token).Value);
            }
        }
    }

    public class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> m_Members = new List<KeyValuePair<string, JSONNode>>();

        public JSONNode this[string key]
        {
            // A key that is absent gives null here; the library returns a lazy creator node that
            // adds the key when a value is set on it.
            get { int i = IndexOf(key); return i < 0 ? null : m_Members[i].Value; }
            set
            {
                int i = IndexOf(key);
                if (i < 0) m_Members.Add(new KeyValuePair<string, JSONNode>(key, value));
                else m_Members[i] = new KeyValuePair<string, JSONNode>(key, value);
            }
        }

        int IndexOf(string key) { return m_Members.FindIndex(m => m.Key == key); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < m_Members.Count; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append(JsonConvert.ToString(m_Members[i].Key)).Append(':');
                if (m_Members[i].Value == null) sb.Append("null"); else m_Members[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> m_List = new List<JSONNode>();

        public void Add(JSONNode item) { m_List.Add(item); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0) sb.Append(',');
                if (m_List[i] == null) sb.Append("null"); else m_List[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONData : JSONNode
    {
        readonly object m_Value;

        internal JSONData(object value) { m_Value = value; }
        public JSONData(string value) { m_Value = value; }
        public JSONData(int value) { m_Value = value; }
        public JSONData(float value) { m_Value = value; }
        public JSONData(double value) { m_Value = value; }
        public JSONData(bool value) { m_Value = value; }

        /// <summary>
        /// Numbers and booleans are written bare here; the library's JSONData keeps its value as a
        /// string and writes it quoted.
        /// </summary>
        internal override void Write(StringBuilder sb)
        {
            if (m_Value is string s) sb.Append(JsonConvert.ToString(s));
            else if (m_Value is float f) sb.Append(f.ToString("R", CultureInfo.InvariantCulture));
            else if (m_Value is double d) sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
            else if (m_Value is bool b) sb.Append(b ? "true" : "false");
            else sb.Append(System.Convert.ToString(m_Value, CultureInfo.InvariantCulture));
        }
    }
}
