namespace SimpleJSON
{
    /// <summary>
    /// Stands for a child that is not there: reading through it gives more of the same, and its
    /// text is empty. Writing a child into it creates the container (an array for an index, an
    /// object for a key) and adds that to the parent node it was read from.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private string m_Key;

        public JSONLazyCreator(JSONNode aNode)
        {
            m_Node = aNode;
            m_Key = null;
        }

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this); }
            set
            {
                JSONArray tmp = new JSONArray();
                tmp.Add(null, value);
                Set(tmp);
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set
            {
                JSONClass tmp = new JSONClass();
                tmp.Add(aKey, value);
                Set(tmp);
            }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            this[aKey] = aItem;
        }

        public override string ToString()
        {
            return string.Empty;
        }

        public override string ToString(string aPrefix)
        {
            return string.Empty;
        }

        /// <summary>
        /// Puts the created container in the parent, once; later writes go into the container.
        /// </summary>
        private void Set(JSONNode aVal)
        {
            if (m_Node != null)
            {
                m_Node.Add(m_Key, aVal);
                m_Node = null;
            }
        }
    }
}
