using System.IO;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON value: a string, or a number, true, false or null kept as its JSON text.
    /// </summary>
    public class JSONData : JSONNode
    {
        private string m_Data;
        private bool m_IsString;

        /// <summary>
        /// aData is a string's value when aIsString, otherwise the value's JSON text ("12.5",
        /// "true", "null").
        /// </summary>
        public JSONData(string aData, bool aIsString)
        {
            m_Data = aData;
            m_IsString = aIsString;
        }

        public override string ToString()
        {
            if (m_IsString)
                return "\"" + Escape(m_Data) + "\"";
            return m_Data;
        }

        /// <summary>
        /// Layout: a Value tag byte, then the value's text as a length-prefixed string.
        /// </summary>
        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Value);
            aWriter.Write(m_Data);
        }
    }
}
