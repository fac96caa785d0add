using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// Reads JSON text into a tree of JSONNode: arrays as JSONArray, anything else (an object or a
    /// value) as JSONData holding its JSON text.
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
            if (aElement.ValueKind != JsonValueKind.Array)
                return new JSONData(aElement.GetRawText());

            JSONArray jsonArray = new JSONArray();
            foreach (JsonElement item in aElement.EnumerateArray())
                jsonArray.Add(null, ToNode(item));
            return jsonArray;
        }
    }
}
