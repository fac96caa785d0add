using System;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// A JSON object in the org.json manner: put values in by key (insertion order is kept) and write
/// it out with toString(), or read one parsed from text. getString gives a string's value and any
/// other value's JSON text; a key that is not there reads as null.
/// </summary>
public class JSON_Object
{
    #region Private Data Members

    /// <summary>
    /// Keeps "<", ">" and non-ASCII letters as they are in the written text.
    /// </summary>
    private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    private readonly JsonObject _json;

    #endregion

    #region Constructors

    public JSON_Object()
    {
        _json = new JsonObject();
    }

    /// <summary>
    /// Parses the text of a JSON object; other text throws.
    /// </summary>
    public JSON_Object(string text)
    {
        JsonObject json = JsonNode.Parse(text) as JsonObject;
        if (json == null)
        {
            throw new FormatException("Not a JSON object: " + text);
        }
        _json = json;
    }

    internal JSON_Object(JsonObject json)
    {
        _json = json;
    }

    #endregion

    #region Put Methods

    public void put(string key, string value)
    {
        _json[key] = value == null ? null : JsonValue.Create(value);
    }

    public void put(string key, int value)
    {
        _json[key] = JsonValue.Create(value);
    }

    public void put(string key, long value)
    {
        _json[key] = JsonValue.Create(value);
    }

    public void put(string key, double value)
    {
        _json[key] = JsonValue.Create(value);
    }

    public void put(string key, bool value)
    {
        _json[key] = JsonValue.Create(value);
    }

    /// <summary>
    /// Puts the object in itself; one that sits in another object already goes in as a copy.
    /// </summary>
    public void put(string key, JSON_Object value)
    {
        if (value == null)
        {
            _json[key] = null;
        }
        else
        {
            _json[key] = value._json.Parent == null ? value._json : value._json.DeepClone();
        }
    }

    /// <summary>
    /// Bytes (a picture) go in as a Base64 string.
    /// </summary>
    public void put(string key, byte[] value)
    {
        _json[key] = value == null ? null : JsonValue.Create(Convert.ToBase64String(value));
    }

    #endregion

    #region Get Methods

    public bool has(string key)
    {
        return _json.ContainsKey(key);
    }

    /// <summary>
    /// A string's value, "null" for null, the JSON text of anything else; null when the key is not
    /// there.
    /// </summary>
    public string getString(string key)
    {
        JsonNode node;
        if (!_json.TryGetPropertyValue(key, out node))
        {
            return null;
        }
        return NodeToString(node);
    }

    /// <summary>
    /// A number, or a string holding one, as a whole number (a fraction is cut off); 0 when the key
    /// is not there or holds no number.
    /// </summary>
    public long getLong(string key)
    {
        string text = getString(key);
        long whole;
        if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
        {
            return whole;
        }
        double number;
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
        {
            return (long)number;
        }
        return 0;
    }

    /// <summary>
    /// The object under the key, or null when the key holds no object.
    /// </summary>
    public JSON_Object getJSONObject(string key)
    {
        JsonObject json = _json[key] as JsonObject;
        return json == null ? null : new JSON_Object(json);
    }

    /// <summary>
    /// The object's JSON text.
    /// </summary>
    public string toString()
    {
        return _json.ToJsonString(WriteOptions);
    }

    #endregion

    #region Shared With JSONArray

    internal static string NodeToString(JsonNode node)
    {
        if (node == null)
        {
            return "null";
        }
        if (node.GetValueKind() == JsonValueKind.String)
        {
            return node.GetValue<string>();
        }
        return node.ToJsonString(WriteOptions);
    }

    #endregion
}
