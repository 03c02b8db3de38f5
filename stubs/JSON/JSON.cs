// Stand-in for the one-file Unity "JSON" object class (fields, serialized, To* readers): a JSON object whose
// keys keep their insertion order. Parsing is handed on to Newtonsoft.Json; writing is compact.
// Parsed values: nested objects are JSON, arrays List<object>, integers long, other numbers double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// Holds a string-keyed map of fields, read through an indexer that gives null for a missing key.
/// Reading serialized writes the map as compact JSON through the recursive Write, with NaN and
/// infinite numbers written as null. Setting serialized clears the map and then parses the text
/// with a Newtonsoft JsonTextReader, whose tokens ReadValue turns into nested JSON objects and
/// List&lt;object&gt; arrays; the parsed fields are kept only when the top value is an object. The
/// To* readers coerce a stored value through ToNumber, ToWhole and Convert, so a missing or
/// unreadable value gives 0, false, an empty string, null or an empty array.
/// </summary>
public class JSON
{
    public Dictionary<string, object> fields = new Dictionary<string, object>();

    public object this[string key]
    {
        get { object v; return fields.TryGetValue(key, out v) ? v : null; }
        set { fields[key] = value; }
    }

    public string serialized
    {
        get { var sb = new StringBuilder(); Write(sb, this); return sb.ToString(); }
        set
        {
            fields = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(value)) return;
            using (var reader = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
            {
                if (reader.Read() && ReadValue(reader) is JSON json) fields = json.fields;
            }
        }
    }

    public override string ToString() { return serialized; }

    /// <summary>The value under key as text; empty when it is missing.</summary>
    public string ToString(string key)
    {
        object v = this[key];
        if (v == null) return string.Empty;
        if (v is string s) return s;
        if (v is bool b) return b ? "true" : "false";
        if (v is IConvertible c && !(v is Enum)) return c.ToString(CultureInfo.InvariantCulture);
        var sb = new StringBuilder(); Write(sb, v); return sb.ToString();
    }

    // Numbers and booleans read 0/false when the key is missing or the value is not a number.
    public int ToInt(string key) { return (int)ToWhole(this[key], 0); }
    public short ToInt16(string key) { return (short)ToWhole(this[key], 0); }
    public long ToInt64(string key) { return ToWhole(this[key], 0); }
    public float ToFloat(string key) { return (float)ToNumber(this[key], 0); }
    public double ToDouble(string key) { return ToNumber(this[key], 0); }
    public bool ToBoolean(string key) { return (bool)Convert(this[key], typeof(bool)); }

    /// <summary>The object under key; null when it is missing or not an object.</summary>
    public JSON ToJSON(string key)
    {
        object v = this[key];
        if (v is JSON j) return j;
        if (v is IDictionary d) return FromDictionary(d);
        return null;
    }

    /// <summary>The array under key with each element converted to T; empty when missing.</summary>
    public T[] ToArray<T>(string key)
    {
        var list = new List<T>();
        object v = this[key];
        if (v is IEnumerable items && !(v is string) && !(v is JSON) && !(v is IDictionary))
            foreach (object item in items) list.Add((T)Convert(item, typeof(T)));
        return list.ToArray();
    }

    public JSON[] ToArray(string key) { return ToArray<JSON>(key); }

    public List<T> ToList<T>(string key) { return new List<T>(ToArray<T>(key)); }

    static JSON FromDictionary(IDictionary d)
    {
        var json = new JSON();
        foreach (DictionaryEntry e in d) json.fields[System.Convert.ToString(e.Key, CultureInfo.InvariantCulture)] = e.Value;
        return json;
    }

    static double ToNumber(object v, double defaultValue)
    {
        if (v == null) return defaultValue;
        if (v is bool b) return b ? 1 : 0;
        if (v is string s)
        {
            double d;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : defaultValue;
        }
        if (v is IConvertible c) return c.ToDouble(CultureInfo.InvariantCulture);
        return defaultValue;
    }

    static long ToWhole(object v, long defaultValue)
    {
        long l;
        if (v is string s && long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
        if (v is double || v is float || v is decimal || v is string || v is bool || !(v is IConvertible)) return (long)ToNumber(v, defaultValue);
        return ((IConvertible)v).ToInt64(CultureInfo.InvariantCulture);
    }

    static object Convert(object item, Type t)
    {
        if (t == typeof(JSON)) return item is IDictionary d ? FromDictionary(d) : item as JSON;
        if (t == typeof(object)) return item;
        if (t == typeof(string))
        {
            if (item == null || item is string) return item;
            if (item is bool b) return b ? "true" : "false";
            if (item is IConvertible c) return c.ToString(CultureInfo.InvariantCulture);
            var sb = new StringBuilder(); Write(sb, item); return sb.ToString();
        }
        if (t == typeof(bool))
            return item is bool b2 ? b2 : item is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : ToNumber(item, 0) != 0;
        if (t.IsEnum) return Enum.ToObject(t, (long)ToNumber(item, 0));
        if (t == typeof(int) || t == typeof(short) || t == typeof(long) || t == typeof(byte) || t == typeof(uint) || t == typeof(ulong) || t == typeof(ushort))
            return System.Convert.ChangeType(ToWhole(item, 0), t, CultureInfo.InvariantCulture);
        if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
            return System.Convert.ChangeType(ToNumber(item, 0), t, CultureInfo.InvariantCulture);
        return item;
    }

    static object ReadValue(JsonTextReader r)
    {
        switch (r.TokenType)
        {
            case JsonToken.StartObject:
                var json = new JSON();
                while (r.Read() && r.TokenType != JsonToken.EndObject)
                {
                    string name = (string)r.Value;
                    r.Read();
                    json.fields[name] = ReadValue(r);
                }
                return json;
            case JsonToken.StartArray:
                var list = new List<object>();
                while (r.Read() && r.TokenType != JsonToken.EndArray) list.Add(ReadValue(r));
                return list;
            case JsonToken.Integer:
                return r.Value is long ? r.Value : (object)System.Convert.ToDouble(r.Value, CultureInfo.InvariantCulture);
            default:
                return r.Value;
        }
    }

    static void Write(StringBuilder sb, object v)
    {
        if (v == null) { sb.Append("null"); return; }
        if (v is string s) { sb.Append(JsonConvert.ToString(s)); return; }
        if (v is bool b) { sb.Append(b ? "true" : "false"); return; }
        if (v is JSON j) v = j.fields;
        if (v is IDictionary d)
        {
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry e in d)
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append(JsonConvert.ToString(System.Convert.ToString(e.Key, CultureInfo.InvariantCulture))).Append(':');
                Write(sb, e.Value);
            }
            sb.Append('}');
            return;
        }
        if (v is IEnumerable items)
        {
            sb.Append('[');
            bool first = true;
            foreach (object item in items)
            {
                if (!first) sb.Append(',');
                first = false;
                Write(sb, item);
            }
            sb.Append(']');
            return;
        }
        if (v is Enum) { sb.Append(System.Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; }
        if (v is float f) { sb.Append(float.IsNaN(f) || float.IsInfinity(f) ? "null" : f.ToString("R", CultureInfo.InvariantCulture)); return; }
        if (v is double dbl) { sb.Append(NumberText(dbl)); return; }
        if (v is char c) { sb.Append(JsonConvert.ToString(c.ToString())); return; }
        if (v is IConvertible conv && conv.GetTypeCode() != TypeCode.Object && conv.GetTypeCode() != TypeCode.DateTime)
        { sb.Append(conv.ToString(CultureInfo.InvariantCulture)); return; }
        sb.Append(JsonConvert.ToString(v.ToString()));
    }

    static string NumberText(double d)
    {
        if (double.IsNaN(d) || double.IsInfinity(d)) return "null";
        return d.ToString("R", CultureInfo.InvariantCulture);
    }
}
