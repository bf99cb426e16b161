// Stands in for SimpleJSON (the classic version with JSONClass): scalars kept as strings, a missing key gives a node that == null, JSON null is the string "null", "" values are dropped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }

    public class JSONNode
    {
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }
        public virtual JSONNode this[string aKey] { get { return null; } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count => 0;
        public virtual IEnumerable<JSONNode> Childs => Enumerable.Empty<JSONNode>();
        public IEnumerable<JSONNode> Children => Childs;

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public void Add(JSONNode aItem)
        {
            Add("", aItem);
        }

        public int AsInt => int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;
        public long AsLong => long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : 0;
        public float AsFloat => float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f;
        public double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0.0;
        public bool AsBool => bool.TryParse(Value, out bool v) ? v : !string.IsNullOrEmpty(Value);
        public virtual JSONArray AsArray => this as JSONArray;
        public virtual JSONClass AsObject => this as JSONClass;

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null && a is JSONLazyCreator)
                return true;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static string Escape(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default: sb.Append(c); break;
                }
            return sb.ToString();
        }

        public static JSONNode Parse(string aJSON)
        {
            int i = 0;
            Skip(aJSON, ref i);
            return i < aJSON.Length ? ParseValue(aJSON, ref i) : null;
        }

        // Returns C# null for an empty string value, which the container then drops.
        static JSONNode ParseValue(string s, ref int i)
        {
            Skip(s, ref i);
            char c = s[i];
            if (c == '{' || c == '[')
            {
                JSONNode node = c == '{' ? new JSONClass() : (JSONNode)new JSONArray();
                char close = c == '{' ? '}' : ']';
                i++;
                Skip(s, ref i);
                if (s[i] == close)
                {
                    i++;
                    return node;
                }
                while (true)
                {
                    string key = "";
                    if (close == '}')
                    {
                        Skip(s, ref i);
                        key = ParseString(s, ref i);
                        Skip(s, ref i);
                        if (s[i++] != ':')
                            throw new Exception("JSON Parse: ':' expected at " + (i - 1));
                    }
                    var item = ParseValue(s, ref i);
                    if (item is object)
                        node.Add(key, item);
                    Skip(s, ref i);
                    char sep = s[i++];
                    if (sep == close)
                        return node;
                    if (sep != ',')
                        throw new Exception("JSON Parse: ',' expected at " + (i - 1));
                }
            }
            if (c == '"')
            {
                string str = ParseString(s, ref i);
                return str.Length == 0 ? null : new JSONData(str);
            }
            int start = i;
            while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0)
                i++;
            return new JSONData(s.Substring(start, i - start));
        }

        static string ParseString(string s, ref int i)
        {
            if (s[i] != '"')
                throw new Exception("JSON Parse: '\"' expected at " + i);
            var sb = new StringBuilder();
            for (i++; s[i] != '"'; i++)
            {
                if (s[i] != '\\')
                {
                    sb.Append(s[i]);
                    continue;
                }
                char e = s[++i];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber)); i += 4; break;
                    default: sb.Append(e); break;
                }
            }
            i++;
            return sb.ToString();
        }

        static void Skip(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= list.Count ? new JSONLazyCreator() : list[aIndex]; }
            set { if (aIndex < 0 || aIndex >= list.Count) list.Add(value); else list[aIndex] = value; }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(); }
            set { list.Add(value); }
        }

        public override int Count => list.Count;
        public override IEnumerable<JSONNode> Childs => list;

        public override void Add(string aKey, JSONNode aItem)
        {
            list.Add(aItem);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        public override string ToString()
        {
            return "[" + string.Join(",", list.Select(n => n.ToString())) + "]";
        }
    }

    public class JSONClass : JSONNode
    {
        readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get { return dict.TryGetValue(aKey, out var n) ? n : new JSONLazyCreator(); }
            set { dict[aKey] = value; }
        }

        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= dict.Count ? null : dict.ElementAt(aIndex).Value; }
            set { if (aIndex >= 0 && aIndex < dict.Count) dict[dict.ElementAt(aIndex).Key] = value; }
        }

        public override int Count => dict.Count;
        public override IEnumerable<JSONNode> Childs => dict.Values;

        public override void Add(string aKey, JSONNode aItem)
        {
            dict[string.IsNullOrEmpty(aKey) ? Guid.NewGuid().ToString() : aKey] = aItem;
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return dict.GetEnumerator();
        }

        public override string ToString()
        {
            return "{" + string.Join(",", dict.Select(p => "\"" + Escape(p.Key) + "\":" + p.Value.ToString())) + "}";
        }
    }

    public class JSONData : JSONNode
    {
        string data;

        public JSONData(string aData)
        {
            data = aData;
        }

        public override string Value { get { return data; } set { data = value; } }

        public override string ToString()
        {
            return "\"" + Escape(data) + "\"";
        }
    }

    // What indexing a missing key or index gives: equal to null, empty value, empty when read as array or object.
    internal class JSONLazyCreator : JSONNode
    {
        /// <summary>
        /// Writes through a missing key or index are dropped here, where SimpleJSON's lazy node
        /// then creates an array or object and attaches it to its parent, so later reads find the
        /// value.
        /// </summary>
        public override JSONNode this[int aIndex] { get { return new JSONLazyCreator(); } set { } }
        public override JSONNode this[string aKey] { get { return new JSONLazyCreator(); } set { } }
        /// <summary>
        /// Each read gives a fresh container attached to nothing, where SimpleJSON's lazy node
        /// stores it under its key in the parent.
        /// </summary>
        public override JSONArray AsArray => new JSONArray();
        public override JSONClass AsObject => new JSONClass();

        public override string ToString()
        {
            return "";
        }
    }
}
