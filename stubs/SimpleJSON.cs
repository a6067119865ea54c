// Stand-in for SimpleJSON (the small Unity JSON library: JSONNode, JSONArray, JSONClass, JSON.Parse).
// Written from the game's callers; the text is parsed by System.Text.Json and turned into these nodes.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>A JSON value. A key or index that is not there reads as a "missing" node that
    /// equals null, reads 0 / false / a null string, and becomes real when something is set on it.</summary>
    public class JSONNode
    {
        public virtual JSONNode this[string key] { get { return new JSONLazyCreator(this, key); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONLazyCreator(this, null); } set { } }

        /// <summary>The value as text (null for a missing node or JSON null).</summary>
        public virtual string Value { get { return null; } set { } }
        public virtual int Count { get { return 0; } }

        public virtual void Add(string key, JSONNode item) { }
        public void Add(JSONNode item) { Add(null, item); }

        public int AsInt
        {
            get
            {
                string s = Value;
                if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return (int)d;
                return 0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        public double AsDouble
        {
            get
            {
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0.0;
            }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        /// <summary>"true"/"false", else a number other than 0, else any non-empty text.</summary>
        public bool AsBool
        {
            get
            {
                string s = Value;
                if (string.IsNullOrEmpty(s)) return false;
                if (bool.TryParse(s, out bool b)) return b;
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d != 0.0;
                return true;
            }
            set { Value = value ? "true" : "false"; }
        }

        public JSONArray AsArray { get { return this as JSONArray; } }

        /// <summary>The node as JSON text.</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal virtual void Write(StringBuilder sb) { sb.Append("null"); }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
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
            sb.Append('"');
        }

        // ---- conversions and equality ----

        public static implicit operator JSONNode(string s) { return s == null ? (JSONNode)new JSONNull() : new JSONData(s); }
        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        /// <summary>A missing node or JSON null equals null; otherwise nodes compare by reference.</summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = ReferenceEquals(a, null) || a is JSONLazyCreator || a is JSONNull;
            bool bNull = b == null || b is JSONLazyCreator || b is JSONNull;
            return aNull && bNull;
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        // ---- parsing ----

        public static JSONNode Parse(string aJSON)
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            // The text goes to System.Text.Json here, not to a parser of SimpleJSON's own like the
            // real library's, so malformed text throws System.Text.Json's JsonException rather
            // than the plain Exception SimpleJSON raises. These options also allow trailing commas
            // and skip comments.
            using (JsonDocument doc = JsonDocument.Parse(aJSON, options))
                return FromElement(doc.RootElement);
        }

        static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = FromElement(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(FromElement(item));
                    return arr;
                case JsonValueKind.String: return new JSONData(e.GetString());
                case JsonValueKind.Number: return new JSONData(e.GetRawText(), true);
                case JsonValueKind.True: return new JSONData("true", true);
                case JsonValueKind.False: return new JSONData("false", true);
                default: return new JSONNull();
            }
        }
    }

    /// <summary>A JSON array; setting an index at or past the end appends.</summary>
    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : new JSONLazyCreator(this, null); }
            set
            {
                if (ReferenceEquals(value, null)) value = new JSONNull();
                if (index >= 0 && index < list.Count) list[index] = value;
                else list.Add(value);
            }
        }

        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, null); }
            set { Add(value); }
        }

        public override int Count { get { return list.Count; } }
        public override string Value { get { return string.Empty; } set { } }

        public override void Add(string key, JSONNode item)
        {
            list.Add(ReferenceEquals(item, null) ? new JSONNull() : item);
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    /// <summary>A JSON object, keys kept in insertion order.</summary>
    public class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();

        int IndexOf(string key)
        {
            for (int i = 0; i < items.Count; i++) if (items[i].Key == key) return i;
            return -1;
        }

        public override JSONNode this[string key]
        {
            get { int i = IndexOf(key); return i >= 0 ? items[i].Value : new JSONLazyCreator(this, key); }
            set { Add(key, value); }
        }

        /// <summary>The value at that position, in insertion order.</summary>
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < items.Count ? items[index].Value : new JSONLazyCreator(this, null); }
            set
            {
                if (index >= 0 && index < items.Count) items[index] = new KeyValuePair<string, JSONNode>(items[index].Key, value ?? new JSONNull());
                else Add(null, value);
            }
        }

        public override int Count { get { return items.Count; } }
        public override string Value { get { return string.Empty; } set { } }

        /// <summary>Sets the key (replacing its value if there); a null key gets a fresh unique name.</summary>
        public override void Add(string key, JSONNode item)
        {
            if (ReferenceEquals(item, null)) item = new JSONNull();
            if (key == null) key = System.Guid.NewGuid().ToString();
            int i = IndexOf(key);
            if (i >= 0) items[i] = new KeyValuePair<string, JSONNode>(key, item);
            else items.Add(new KeyValuePair<string, JSONNode>(key, item));
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, items[i].Key);
                sb.Append(':');
                items[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    /// <summary>A string, number or bool, kept as text. Numbers and bools are written bare.</summary>
    public class JSONData : JSONNode
    {
        string data;
        bool bare;

        public JSONData(string aData) { data = aData ?? string.Empty; }
        internal JSONData(string aData, bool isBare) { data = aData; bare = isBare; }
        public JSONData(int aData) { data = aData.ToString(CultureInfo.InvariantCulture); bare = true; }

        public override string Value { get { return data; } set { data = value ?? string.Empty; bare = false; } }

        internal override void Write(StringBuilder sb)
        {
            if (bare) sb.Append(data); else WriteString(sb, data);
        }
    }

    /// <summary>JSON null: equals null, reads as a null string.</summary>
    class JSONNull : JSONNode
    {
    }

    /// <summary>What a missing key or index reads as. Setting something on it (or its Value) puts it
    /// into its parent under that key (or at the end of an array).</summary>
    class JSONLazyCreator : JSONNode
    {
        JSONNode parent;
        readonly string key;

        public JSONLazyCreator(JSONNode aParent, string aKey) { parent = aParent; key = aKey; }

        void Set(JSONNode node)
        {
            if (parent == null) return;
            if (key == null) parent.Add(node); else parent.Add(key, node);
            parent = null;
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { var c = new JSONClass(); c.Add(aKey, value); Set(c); }
        }

        public override JSONNode this[int index]
        {
            get { return new JSONLazyCreator(this, null); }
            set { var a = new JSONArray(); a.Add(value); Set(a); }
        }

        public override void Add(string aKey, JSONNode item)
        {
            if (aKey == null) { var a = new JSONArray(); a.Add(item); Set(a); }
            else { var c = new JSONClass(); c.Add(aKey, item); Set(c); }
        }

        public override string Value { get { return null; } set { Set(new JSONData(value)); } }

        public override string ToString() { return string.Empty; }
    }

    /// <summary>The library's entry point: JSON.Parse(text).</summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
    }
}
