namespace SimpleJSON
{
    /// <summary>
    /// Stands for a child that is not there (JSONArray reads past its end); its text is empty.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        /// <summary>
        /// aNode is the node it was read from; nothing writes through a missing child, so it is not
        /// kept.
        /// </summary>
        public JSONLazyCreator(JSONNode aNode)
        {
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }
}
