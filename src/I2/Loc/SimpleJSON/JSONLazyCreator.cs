namespace I2.Loc.SimpleJSON
{
	/// <summary>
	/// Stands for a missing child: it compares equal to null and reads as empty. The first write
	/// through it creates the real node (an array for an index or Add(item), an object for a key,
	/// a value for Value/As*) and adds it to the parent under the key, or at the end of an array.
	/// Later reads and writes through the same creator go to that node.
	/// </summary>
	public class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node;
		private string m_Key;
		private JSONNode m_Real;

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

		private JSONNode Create(JSONNode aNew)
		{
			if (ReferenceEquals(m_Real, null))
			{
				m_Real = aNew;
				if (m_Key == null)
					m_Node.Add(aNew);
				else
					m_Node.Add(m_Key, aNew);
			}
			return m_Real;
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (ReferenceEquals(m_Real, null))
					return new JSONLazyCreator(this);
				return m_Real[aIndex];
			}
			set { Create(new JSONArray())[aIndex] = value; }
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				if (ReferenceEquals(m_Real, null))
					return new JSONLazyCreator(this, aKey);
				return m_Real[aKey];
			}
			set { Create(new JSONClass())[aKey] = value; }
		}

		public override void Add(JSONNode aItem)
		{
			Create(new JSONArray()).Add(aItem);
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			Create(new JSONClass()).Add(aKey, aItem);
		}

		public override string Value
		{
			get { return ReferenceEquals(m_Real, null) ? "" : m_Real.Value; }
			set
			{
				if (ReferenceEquals(m_Real, null))
					Create(new JSONData(value));
				else
					m_Real.Value = value;
			}
		}

		public override string ToString()
		{
			return ReferenceEquals(m_Real, null) ? "null" : m_Real.ToString();
		}
	}
}
