// Stand-in for the SimpleJSON library (namespace SimpleJSON): a small JSON tree; System.Text.Json parses and writes the text.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        // Returns null for text that is not JSON.
        public static JSONNode Parse(string text)
        {
            if (text == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text)) return JSONNode.From(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }
    }

    // Base node; also the leaf holding a value's text (numbers and strings alike).
    public class JSONNode
    {
        private string mValue;

        public JSONNode(string value = "") { mValue = value ?? ""; }

        // A missing key reads as an empty node (Value "", AsInt 0, AsArray empty).
        public virtual JSONNode this[string key] { get { return new JSONNode(); } set { } }
        public virtual string Value { get { return mValue; } set { mValue = value ?? ""; } }
        public int AsInt { get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; } }
        /// <summary>
        /// On a node that is not an array this stub gives a new empty array, where SimpleJSON gives
        /// null.
        /// </summary>
        public virtual JSONArray AsArray { get { return new JSONArray(); } }
        public virtual void Add(JSONNode item) { }
        protected virtual IEnumerable<JSONNode> Children { get { yield break; } }

        public static implicit operator JSONNode(string value) { return new JSONNode(value); }

        public IEnumerator<JSONNode> GetEnumerator() { return Children.GetEnumerator(); }

        public override string ToString()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream)) Write(writer);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        internal virtual void Write(Utf8JsonWriter writer) { writer.WriteStringValue(mValue); }

        internal static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = From(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(From(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONNode(e.GetString());
                default:
                    return new JSONNode(e.GetRawText());
            }
        }
    }

    public class JSONClass : JSONNode
    {
        private readonly Dictionary<string, JSONNode> mItems = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            // A missing key gives a detached empty node, so writing into it never reaches this
            // object, unlike SimpleJSON, whose placeholder node adds itself to its parent when
            // assigned.
            get { JSONNode n; return mItems.TryGetValue(key, out n) ? n : new JSONNode(); }
            set { mItems[key] = value ?? new JSONNode(); }
        }
        public override string Value { get { return ""; } set { } }
        protected override IEnumerable<JSONNode> Children { get { return mItems.Values; } }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JSONNode> kv in mItems)
            {
                writer.WritePropertyName(kv.Key);
                kv.Value.Write(writer);
            }
            writer.WriteEndObject();
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> mItems = new List<JSONNode>();

        public int Count { get { return mItems.Count; } }
        public override string Value { get { return ""; } set { } }
        public override JSONArray AsArray { get { return this; } }
        public override void Add(JSONNode item) { mItems.Add(item ?? new JSONNode()); }
        protected override IEnumerable<JSONNode> Children { get { return mItems; } }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (JSONNode item in mItems) item.Write(writer);
            writer.WriteEndArray();
        }
    }
}
