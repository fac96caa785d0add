using System.Text.Json.Nodes;

/// <summary>
/// A JSON array in the org.json manner, read from text: a packet's arguments. getString gives a
/// string's value and any other value's JSON text (an object's, for JsonUtility); an index past the
/// end reads as null. Files that import SimpleJSON get this one too, since a type of the global
/// namespace comes before an imported one.
/// </summary>
public class JSONArray
{
    #region Private Data Members

    private readonly JsonArray _json;

    #endregion

    #region Constructors

    /// <summary>
    /// Parses the text of a JSON array; other text throws.
    /// </summary>
    public JSONArray(string text)
    {
        JsonArray json = JsonNode.Parse(text) as JsonArray;
        if (json == null)
        {
            throw new System.FormatException("Not a JSON array: " + text);
        }
        _json = json;
    }

    #endregion

    #region Get Methods

    public string getString(int index)
    {
        if (index < 0 || index >= _json.Count)
        {
            return null;
        }
        return JSON_Object.NodeToString(_json[index]);
    }

    /// <summary>
    /// The object at the index, or null when it holds no object.
    /// </summary>
    public JSON_Object getJSONObject(int index)
    {
        if (index < 0 || index >= _json.Count)
        {
            return null;
        }
        JsonObject json = _json[index] as JsonObject;
        return json == null ? null : new JSON_Object(json);
    }

    #endregion
}
