using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Leading byte of each node in the binary form that Serialize writes.
    /// </summary>
    public enum JSONBinaryTag
    {
        Array = 1,
        Class = 2,
        Value = 3
    }

    /// <summary>
    /// A node of a parsed JSON tree: JSONClass (object), JSONArray, JSONData (string, number, bool
    /// or null) or JSONLazyCreator (a place that is not there). The members here are what a node
    /// without children answers; the containers override them.
    /// </summary>
    public class JSONNode
    {
        #region Children

        public virtual JSONNode this[int aIndex]
        {
            get { return null; }
            set { }
        }

        public virtual JSONNode this[string aKey]
        {
            get { return null; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public virtual JSONNode Remove(int aIndex)
        {
            return null;
        }

        public virtual JSONNode Remove(JSONNode aNode)
        {
            return aNode;
        }

        public virtual IEnumerable<JSONNode> Childs
        {
            get { yield break; }
        }

        #endregion

        #region Output

        /// <summary>
        /// The node's JSON text.
        /// </summary>
        public override string ToString()
        {
            return "JSONNode";
        }

        /// <summary>
        /// The node's JSON text over several lines, each indented by aPrefix and more.
        /// </summary>
        public virtual string ToString(string aPrefix)
        {
            return ToString();
        }

        public virtual void Serialize(BinaryWriter aWriter)
        {
        }

        /// <summary>
        /// A string's characters as they go between the quotes of a JSON string.
        /// </summary>
        internal static string Escape(string aText)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in aText)
            {
                switch (c)
                {
                    case '\\':
                        result.Append("\\\\");
                        break;
                    case '\"':
                        result.Append("\\\"");
                        break;
                    case '\n':
                        result.Append("\\n");
                        break;
                    case '\r':
                        result.Append("\\r");
                        break;
                    case '\t':
                        result.Append("\\t");
                        break;
                    case '\b':
                        result.Append("\\b");
                        break;
                    case '\f':
                        result.Append("\\f");
                        break;
                    default:
                        if (c < ' ')
                        {
                            result.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            result.Append(c);
                        }
                        break;
                }
            }
            return result.ToString();
        }

        #endregion
    }
}
