// Stand-in for the SimpleJSON plug-in: a small JSON parser (JSON.Parse) giving JSONNode trees with
// indexers, Value, AsInt/AsFloat/AsDouble/AsBool, AsArray/AsObject, Count, Childs and string conversions.
// A missing key or a JSON null reads as a node that equals null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key] { get { return JSONNull.Missing; } set { } }
        public virtual JSONNode this[int index] { get { return JSONNull.Missing; } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
        public virtual void Add(string key, JSONNode item) { }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        public int AsInt { get { double v; return double.TryParse(Value, NumberStyles.Float, Inv, out v) ? (int)v : 0; } }
        public float AsFloat { get { float v; return float.TryParse(Value, NumberStyles.Float, Inv, out v) ? v : 0f; } }
        public double AsDouble { get { double v; return double.TryParse(Value, NumberStyles.Float, Inv, out v) ? v : 0.0; } }
        public bool AsBool { get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); } }
        public JSONArray AsArray { get { return this as JSONArray; } }
        public JSONClass AsObject { get { return this as JSONClass; } }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
        public static implicit operator JSONNode(string s) { return new JSONData(s); }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null && a is JSONNull) return true;
            if ((object)a == null && b is JSONNull) return true;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> _list = new List<JSONNode>();
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _list.Count ? _list[index] : JSONNull.Missing; }
            set { if (index >= 0 && index < _list.Count) _list[index] = value; else _list.Add(value); }
        }
        public override int Count { get { return _list.Count; } }
        public override IEnumerable<JSONNode> Childs { get { return _list; } }
        public override void Add(string key, JSONNode item) { _list.Add(item); }
        public override string ToString()
        {
            var parts = new List<string>();
            foreach (JSONNode n in _list) parts.Add(n.ToString());
            return "[" + string.Join(",", parts) + "]";
        }
    }

    public class JSONClass : JSONNode
    {
        readonly Dictionary<string, JSONNode> _dict = new Dictionary<string, JSONNode>();
        readonly List<string> _keys = new List<string>();
        public override JSONNode this[string key]
        {
            get { JSONNode n; return _dict.TryGetValue(key, out n) ? n : JSONNull.Missing; }
            set { Add(key, value); }
        }
        /// <summary>
        /// Only a getter here, so writing to a JSONClass by index falls to JSONNode's empty setter
        /// and is ignored; SimpleJSON replaces the value at that position.
        /// </summary>
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _keys.Count ? _dict[_keys[index]] : JSONNull.Missing; }
        }
        public override int Count { get { return _dict.Count; } }
        public override IEnumerable<JSONNode> Childs { get { foreach (string k in _keys) yield return _dict[k]; } }
        public override void Add(string key, JSONNode item)
        {
            if (!_dict.ContainsKey(key)) _keys.Add(key);
            _dict[key] = item;
        }
        public override string ToString()
        {
            var parts = new List<string>();
            foreach (string k in _keys) parts.Add(Quote(k) + ":" + _dict[k].ToString());
            return "{" + string.Join(",", parts) + "}";
        }
    }

    /// <summary>A string, number or bool; strings print with their quotes.</summary>
    public class JSONData : JSONNode
    {
        string _data;
        readonly bool _isString;
        public JSONData(string s) { _data = s; _isString = true; }
        public JSONData(double d) { _data = d.ToString("R", CultureInfo.InvariantCulture); }
        public JSONData(int i) { _data = i.ToString(CultureInfo.InvariantCulture); }
        public JSONData(bool b) { _data = b ? "true" : "false"; }
        internal JSONData(string raw, bool isString) { _data = raw; _isString = isString; }
        public override string Value { get { return _data; } set { _data = value; } }
        public override string ToString() { return _isString ? Quote(_data) : _data; }
    }

    /// <summary>A JSON null or a missing key: equals null, reads as "".</summary>
    class JSONNull : JSONNode
    {
        /// <summary>
        /// Each read gives a fresh node whose setters do nothing, so an assignment through a
        /// missing key, as in node["a"]["b"] = x, is lost here; SimpleJSON's placeholder for a
        /// missing key adds the new node to its parent.
        /// </summary>
        internal static JSONNode Missing { get { return new JSONNull(); } }
        public override string ToString() { return "null"; }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            int i = 0;
            JSONNode n = ParseValue(text, ref i);
            SkipWs(text, ref i);
            if (i < text.Length) throw Fail("unexpected text after the value", i);
            return n;
        }

        static Exception Fail(string what, int at) { return new Exception("JSON Parse: " + what + " at " + at); }

        static void SkipWs(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static JSONNode ParseValue(string s, ref int i)
        {
            SkipWs(s, ref i);
            if (i >= s.Length) throw Fail("unexpected end", i);
            char c = s[i];
            if (c == '{')
            {
                var obj = new JSONClass();
                i++; SkipWs(s, ref i);
                if (i < s.Length && s[i] == '}') { i++; return obj; }
                while (true)
                {
                    SkipWs(s, ref i);
                    if (i >= s.Length || s[i] != '"') throw Fail("expected a quoted key", i);
                    string key = ParseString(s, ref i);
                    SkipWs(s, ref i);
                    if (i >= s.Length || s[i] != ':') throw Fail("expected ':'", i);
                    i++;
                    obj.Add(key, ParseValue(s, ref i));
                    SkipWs(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == '}') { i++; return obj; }
                    throw Fail("expected ',' or '}'", i);
                }
            }
            if (c == '[')
            {
                var arr = new JSONArray();
                i++; SkipWs(s, ref i);
                if (i < s.Length && s[i] == ']') { i++; return arr; }
                while (true)
                {
                    arr.Add(null, ParseValue(s, ref i));
                    SkipWs(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == ']') { i++; return arr; }
                    throw Fail("expected ',' or ']'", i);
                }
            }
            if (c == '"') return new JSONData(ParseString(s, ref i));
            int start = i;
            while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
            string word = s.Substring(start, i - start);
            if (word == "null") return new JSONNull();
            if (word == "true" || word == "false") return new JSONData(word, false);
            double d;
            if (word.Length > 0 && double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return new JSONData(word, false);
            throw Fail("unexpected '" + word + "'", start);
        }

        static string ParseString(string s, ref int i)
        {
            var sb = new StringBuilder();
            i++;
            while (i < s.Length)
            {
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (i >= s.Length) break;
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (i + 4 > s.Length) throw Fail("bad \\u escape", i);
                        sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
                        i += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            throw Fail("unterminated string", i);
        }
    }
}
