/*
 * Holds an ordered list of JSON nodes behind the node API. Integer indexing, string indexing and
 * keyed Add all read or append to that one list. Reads that fall outside the list return a lazy
 * placeholder tied to this array instead of throwing. Text and binary output walk the list in
 * order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;

namespace SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public JSONArray()
        {
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                // Negative indexes and indexes at or past Count are both treated as missing, so no
                // read throws.
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return new JSONLazyCreator(this);
                return m_List[aIndex];
            }
            set
            {
                // Every out-of-range write appends, including a negative index. On an empty array,
                // this[5] = x stores x at index 0.
                if (aIndex < 0 || aIndex >= m_List.Count)
                    m_List.Add(value);
                else
                    m_List[aIndex] = value;
            }
        }

        /// <summary>
        /// Keys mean nothing to an array: any string read gives a placeholder, and any string write
        /// appends the value.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this); }
            set { m_List.Add(value); }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            // aKey is discarded, so this behaves as a plain append.
            m_List.Add(aItem);
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_List.Count)
                return null;
            JSONNode tmp = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return tmp;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            // Removes only the first equal entry and does nothing if none is found. aNode is
            // returned either way, so the result does not show whether anything was removed.
            m_List.Remove(aNode);
            return aNode;
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach (JSONNode N in m_List)
                    yield return N;
            }
        }

        public IEnumerator GetEnumerator()
        {
            foreach (JSONNode N in m_List)
                yield return N;
        }

        public override string ToString()
        {
            string result = "[ ";
            foreach (JSONNode N in m_List)
            {
                // The length is 2 until the first element is added, so the separator goes only
                // between elements: two elements 1 and 2 give "[ 1, 2 ]".
                if (result.Length > 2)
                    result += ", ";
                result += N.ToString();
            }
            result += " ]";
            return result;
        }

        public override string ToString(string aPrefix)
        {
            string result = "[ ";
            foreach (JSONNode N in m_List)
            {
                // Each element goes on its own line, indented by aPrefix plus three spaces, and
                // the closing bracket sits on a new line at aPrefix.
                if (result.Length > 3)
                    result += ", ";
                result += "\n" + aPrefix + "   ";
                result += N.ToString(aPrefix + "   ");
            }
            result += "\n" + aPrefix + "]";
            return result;
        }

        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            // Layout is the Array tag byte, then the count as a 4-byte int, then each child's own
            // encoding in list order.
            aWriter.Write((byte)JSONBinaryTag.Array);
            aWriter.Write(m_List.Count);
            for (int i = 0; i < m_List.Count; i++)
            {
                m_List[i].Serialize(aWriter);
            }
        }
    }
}
