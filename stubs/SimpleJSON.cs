// Stand-in for the SimpleJSON plug-in: the JSON tree that the game's save writes and reads.
// Parsing hands on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON;

public abstract class JSONNode : IEnumerable
{
    public virtual JSONNode this[string key] { get { return null; } set { } }
    public virtual string Value { get { return ToString(); } }
    public int AsInt { get { return (int)AsFloat; } }
    public float AsFloat { get { return float.Parse(Value, CultureInfo.InvariantCulture); } }
    public JSONArray AsArray { get { return this as JSONArray; } }
    public virtual IEnumerator GetEnumerator() { yield break; }

    public static implicit operator JSONNode(string s) { return new JSONString(s); }
    public static implicit operator JSONNode(double n) { return new JSONNumber(n); }
    public static implicit operator int(JSONNode n) { return n.AsInt; }

    public static JSONNode Parse(string json) { return From(JsonDocument.Parse(json).RootElement); }

    static JSONNode From(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var o = new JSONObject();
                foreach (JsonProperty p in e.EnumerateObject()) o[p.Name] = From(p.Value);
                return o;
            case JsonValueKind.Array:
                var a = new JSONArray();
                foreach (JsonElement item in e.EnumerateArray()) a.Add(From(item));
                return a;
            case JsonValueKind.Number:
                return new JSONNumber(e.GetDouble());
            default:
                return new JSONString(e.GetString());
        }
    }
}

public class JSONObject : JSONNode
{
    readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

    public override JSONNode this[string key]
    {
        get { return items.TryGetValue(key, out JSONNode n) ? n : null; }
        set { items[key] = value; }
    }

    public override IEnumerator GetEnumerator() { return items.Values.GetEnumerator(); }
    public override string ToString() { return "{" + string.Join(",", items.Select(p => JsonSerializer.Serialize(p.Key) + ":" + p.Value)) + "}"; }
}

public class JSONArray : JSONNode
{
    readonly List<JSONNode> items = new List<JSONNode>();
    public void Add(JSONNode item) { items.Add(item); }
    public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    public override string ToString() { return "[" + string.Join(",", items) + "]"; }
}

public class JSONString : JSONNode
{
    readonly string value;
    public JSONString(string value) { this.value = value; }
    public override string Value { get { return value; } }
    public override string ToString() { return JsonSerializer.Serialize(value); }
}

public class JSONNumber : JSONNode
{
    readonly double value;
    public JSONNumber(double value) { this.value = value; }
    public override string ToString() { return value.ToString(CultureInfo.InvariantCulture); }
}
