using System.Collections.Generic;
using System.IO;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON object: children by key, in the order they were added.
    /// </summary>
    public class JSONClass : JSONNode
    {
        private OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

        /// <summary>
        /// A key that is not there reads as a JSONLazyCreator, which adds the key when written to.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (m_Dict.TryGetValue(aKey, out node))
                    return node;
                return new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        /// <summary>
        /// The child at that place in the key order; null out of range, where writes do nothing.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_Dict.Count)
                    return null;
                return m_Dict.GetAt(aIndex).Value;
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_Dict.Count)
                    return;
                m_Dict.SetAt(aIndex, value);
            }
        }

        public override int Count
        {
            get { return m_Dict.Count; }
        }

        /// <summary>
        /// Adds the child, or replaces the one under the same key in its place.
        /// </summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            m_Dict[aKey ?? string.Empty] = aItem;
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_Dict.Count)
                return null;
            JSONNode tmp = m_Dict.GetAt(aIndex).Value;
            m_Dict.RemoveAt(aIndex);
            return tmp;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            for (int i = 0; i < m_Dict.Count; i++)
            {
                if (m_Dict.GetAt(i).Value == aNode)
                {
                    m_Dict.RemoveAt(i);
                    break;
                }
            }
            return aNode;
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach (KeyValuePair<string, JSONNode> N in m_Dict)
                    yield return N.Value;
            }
        }

        public override string ToString()
        {
            string result = "{ ";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                if (result.Length > 2)
                    result += ", ";
                result += "\"" + Escape(N.Key) + "\":" + N.Value.ToString();
            }
            result += " }";
            return result;
        }

        public override string ToString(string aPrefix)
        {
            string result = "{ ";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                if (result.Length > 3)
                    result += ", ";
                result += "\n" + aPrefix + "   ";
                result += "\"" + Escape(N.Key) + "\" : " + N.Value.ToString(aPrefix + "   ");
            }
            result += "\n" + aPrefix + "}";
            return result;
        }

        /// <summary>
        /// Layout: a Class tag byte, the child count as a 4-byte int, then each key and child in
        /// order.
        /// </summary>
        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Class);
            aWriter.Write(m_Dict.Count);
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                aWriter.Write(N.Key);
                N.Value.Serialize(aWriter);
            }
        }
    }
}
