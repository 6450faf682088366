// Stand-in for the SimpleJSON library: only what the game's scripts call, handed on to System.Text.Json.
// A missing key reads as an empty node.
using System.Globalization;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        private readonly JsonNode node;

        public JSONNode(JsonNode node) { this.node = node; }

        public JSONNode this[string key]
        {
            get { return new JSONNode(node is JsonObject ? node[key] : null); }
            set { node[key] = value.node; }
        }

        public JSONNode this[int index] => new JSONNode(node is JsonArray && index < Count ? node[index] : null);

        public int Count => node is JsonObject ? node.AsObject().Count : node is JsonArray ? node.AsArray().Count : 0;

        public string Value
        {
            get { string text; return !(node is JsonValue) ? string.Empty : node.AsValue().TryGetValue(out text) ? text : node.ToJsonString(); }
        }

        public int AsInt { get { int value; return int.TryParse(Value, out value) ? value : 0; } }

        public float AsFloat { get { float value; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0; } }

        public static implicit operator JSONNode(string text) => new JSONNode(JsonValue.Create(text));

        /// <summary>
        /// Explicit in this stub, so a cast is needed, unlike SimpleJSON, where the conversion to
        /// string is implicit.
        /// </summary>
        public static explicit operator string(JSONNode data) => data == null ? null : data.Value;

        public override string ToString() => node == null ? string.Empty : node.ToJsonString();
    }

    public class JSONClass : JSONNode
    {
        public JSONClass() : base(new JsonObject()) { }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) => new JSONNode(JsonNode.Parse(text));
    }
}
