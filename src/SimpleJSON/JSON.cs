using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// Reads JSON text into a tree of JSONNode: objects as JSONClass, arrays as JSONArray, other
    /// values as JSONData.
    /// </summary>
    public static class JSON
    {
        /// <summary>
        /// Text that is not JSON throws.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument document = JsonDocument.Parse(aJSON))
            {
                return ToNode(document.RootElement);
            }
        }

        private static JSONNode ToNode(JsonElement aElement)
        {
            switch (aElement.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass jsonClass = new JSONClass();
                    foreach (JsonProperty property in aElement.EnumerateObject())
                        jsonClass.Add(property.Name, ToNode(property.Value));
                    return jsonClass;
                case JsonValueKind.Array:
                    JSONArray jsonArray = new JSONArray();
                    foreach (JsonElement item in aElement.EnumerateArray())
                        jsonArray.Add(null, ToNode(item));
                    return jsonArray;
                case JsonValueKind.String:
                    return new JSONData(aElement.GetString(), true);
                default:
                    return new JSONData(aElement.GetRawText(), false);
            }
        }
    }
}
