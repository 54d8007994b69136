// Stand-in for the JSONObject asset (a small JSON tree): the members the game's settings use, over
// System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    readonly JsonNode node;

    JSONObject(JsonNode node) { this.node = node; }

    /// <summary>
    /// Any type but ARRAY gives an empty object here, while the asset keeps the given type.
    /// </summary>
    public JSONObject(Type type) { node = type == Type.ARRAY ? (JsonNode)new JsonArray() : new JsonObject(); }

    /// <summary>Parses the text; text that is not JSON gives an empty object.</summary>
    public JSONObject(string json, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        // maxDepth, storeExcessLevels and strict are ignored by this stub.
        try { node = JsonNode.Parse(json) ?? new JsonObject(); }
        catch (JsonException) { node = new JsonObject(); }
    }

    public bool b { get { return node is JsonValue && node.GetValueKind() == JsonValueKind.True; } }
    public string str { get { return node is JsonValue && node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : null; } }

    public bool HasField(string name) { return node is JsonObject && ((JsonObject)node).ContainsKey(name); }

    public JSONObject this[string name]
    {
        get
        {
            JsonObject obj = node as JsonObject;
            return obj != null && obj[name] != null ? new JSONObject(obj[name]) : null;
        }
    }

    public void AddField(string name, string value) { ((JsonObject)node)[name] = value; }
    public void AddField(string name, bool value) { ((JsonObject)node)[name] = value; }

    public string Print(bool pretty = false) { return node.ToJsonString(new JsonSerializerOptions { WriteIndented = pretty }); }
}
