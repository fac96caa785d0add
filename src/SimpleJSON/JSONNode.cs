using System.Collections.Generic;
using System.IO;

namespace SimpleJSON
{
    /// <summary>
    /// Leading byte of an array in the binary form that JSONArray.Serialize writes.
    /// </summary>
    public enum JSONBinaryTag
    {
        Array = 1
    }

    /// <summary>
    /// A node of a parsed JSON tree: JSONArray, JSONData (an object or a value, as its text) or
    /// JSONLazyCreator (a place that is not there). The members here are what a node without
    /// children answers; JSONArray overrides them.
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
        /// The node's JSON text over several lines, each indented by aPrefix and more.
        /// </summary>
        public virtual string ToString(string aPrefix)
        {
            return ToString();
        }

        public virtual void Serialize(BinaryWriter aWriter)
        {
        }

        #endregion
    }
}
