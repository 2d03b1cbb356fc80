/*
 * A JSON array node backed by a list. Reads past the end return a JSONLazyCreator tied to this
 * array instead of failing, and writes past the end append.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace I2.Loc.SimpleJSON
{
	public class JSONArray : JSONNode, IEnumerable
	{
		private List<JSONNode> m_List = new List<JSONNode>();
		
		public override JSONNode this[int aIndex]
		{ 
			get
			{ 
				if (aIndex<0 || aIndex >= m_List.Count)
					return new JSONLazyCreator(this);
				return m_List[aIndex];
			}
			// An out-of-range index appends instead of placing the value. Setting index 5 on a
			// two-item list stores it at index 2.
			set
			{ 
				if (aIndex<0 || aIndex >= m_List.Count)
					m_List.Add(value);
				else
					m_List[aIndex] = value;
			}
		}
		
		/// <summary>
		/// Keys carry no meaning for an array: reads give a lazy creator, and writes and Add
		/// append.
		/// </summary>
		public override JSONNode this[string aKey]
		{ 
			get{ return new JSONLazyCreator(this);}
			set{ m_List.Add(value); }
		}
		
		public override int Count
		{ 
			get{ return m_List.Count; }
		}
		
		
		public override void Add(string aKey, JSONNode aItem)
		{
			m_List.Add(aItem);
		}
		
		public override JSONNode Remove(int aIndex)
		{
			if (aIndex<0 || aIndex >= m_List.Count)
				return null;
			JSONNode tmp = m_List[aIndex];
			m_List.RemoveAt(aIndex);
			return tmp;
		}
		
		/// <summary>
		/// Removes the first matching entry and returns the argument even when nothing was removed.
		/// </summary>
		public override JSONNode Remove(JSONNode aNode)
		{
			m_List.Remove(aNode);
			return aNode;
		}
		
		public override IEnumerable<JSONNode> Childs
		{
			get
			{
				foreach(JSONNode N in m_List)
					yield return N;
			}
		}
		public IEnumerator GetEnumerator()
		{
			foreach(JSONNode N in m_List)
				yield return N;
		}
	
		public override string ToString ()
		{
			string tmp = "[ ";
			foreach (JSONNode N in m_List)
			{
				// "[ " is already two characters long, so the separator is added only once an
				// element has been written.
				if (tmp.Length > 2)
					tmp += ", ";
				tmp += N.ToString();
	
			}
			tmp += " ]";
			return tmp;
		}
		
		public override string ToString (string aPrefix)
		{
			string tmp = "[ ";
			foreach (JSONNode N in m_List)
			{
				if (tmp.Length > 3)
					tmp += ", ";
				tmp += "\n" + aPrefix+"   ";
				tmp += N.ToString(aPrefix+"   ");
	
			}
			tmp += "\n" + aPrefix + "]";
			return tmp;
		}
		
		/// <summary>
		/// Writes the Array tag byte and the element count as an Int32, then each element
		/// recursively in order.
		/// </summary>
		public override void Serialize (System.IO.BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Array);
			aWriter.Write(m_List.Count);
			for(int i = 0; i < m_List.Count; i++)
			{
				m_List[i].Serialize(aWriter);
			}
		}
	}
}
