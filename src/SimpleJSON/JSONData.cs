namespace SimpleJSON
{
    /// <summary>
    /// An object or a value (a string, a number, true, false or null), kept as its JSON text; the
    /// callers read a packet's object only as text.
    /// </summary>
    public class JSONData : JSONNode
    {
        private string m_Data;

        public JSONData(string aJSON)
        {
            m_Data = aJSON;
        }

        public override string ToString()
        {
            return m_Data;
        }
    }
}
