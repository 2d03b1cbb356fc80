/*
 * A JSON object node backed by a dictionary with ordinal, case-sensitive keys. Missing keys read
 * as a JSONLazyCreator holding this object and the key rather than null. Integer indexing walks
 * the dictionary's enumeration order through ElementAt, so each positional access enumerates up to
 * that entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace I2.Loc.SimpleJSON
{
	public class JSONClass : JSONNode, IEnumerable
	{	
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>(StringComparer.Ordinal);
		
		public override JSONNode this[string aKey]
		{ 
			get
			{ 
				if (m_Dict.ContainsKey(aKey))
					return m_Dict[aKey];
				else
					return new JSONLazyCreator(this, aKey);
			}
			// Assigning to an existing key replaces its value, and a new key adds an entry.
			set
			{ 
				if (m_Dict.ContainsKey(aKey))
					m_Dict[aKey] = value;
				else
					m_Dict.Add(aKey, value);
			}
		}
		
		/// <summary>
		/// Out-of-range reads return null here, not a lazy creator as the array does, and
		/// out-of-range writes are silently ignored.
		/// </summary>
		public override JSONNode this[int aIndex]
		{ 
			get 
			{
				if (aIndex < 0 || aIndex >= m_Dict.Count)
					return null;
				return m_Dict.ElementAt(aIndex).Value;
			}
			set 
			{
				if (aIndex < 0 || aIndex >= m_Dict.Count)
					return;
				string key = m_Dict.ElementAt(aIndex).Key;
				m_Dict[key] = value;
			}
		}
		public override int Count
		{ 
			get{ return m_Dict.Count; }
		}
		
		/// <summary>
		/// A null or empty key is replaced by a new GUID string, so several keyless items can be
		/// stored without colliding.
		/// </summary>
		public override void Add(string aKey, JSONNode aItem)
		{
			if (!string.IsNullOrEmpty(aKey)) {
				if (m_Dict.ContainsKey (aKey))
					m_Dict [aKey] = aItem;
				else
					m_Dict.Add (aKey, aItem);
			} else
				m_Dict.Add(Guid.NewGuid().ToString(), aItem);
		}
		
		public override JSONNode Remove(string aKey) 
		{
			if (!m_Dict.ContainsKey(aKey))
				return null;
			JSONNode tmp = m_Dict[aKey];
			m_Dict.Remove(aKey);
			return tmp;
		}
		
		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Dict.Count)
				return null;
			var item = m_Dict.ElementAt(aIndex);
			m_Dict.Remove(item.Key);
			return item.Value;
		}
		
		/// <summary>
		/// First throws when no value matches; the catch turns that into a null return. On success
		/// the argument itself is returned.
		/// </summary>
		public override JSONNode Remove(JSONNode aNode)
		{
			try 
			{
				var item = m_Dict.Where(k => k.Value == aNode).First();
				m_Dict.Remove(item.Key);
				return aNode;
			}
			catch
			{
				return null;
			}
		}
		
		public override IEnumerable<JSONNode> Childs
		{
			get
			{
				foreach(KeyValuePair<string, JSONNode> N in m_Dict)
					yield return N.Value;
			}
		}
		
		public IEnumerator GetEnumerator()
		{
			foreach(KeyValuePair<string, JSONNode> N in m_Dict)
				yield return N;
		}
	
		public override string ToString ()
		{
			string tmp = "{";
			foreach (KeyValuePair<string, JSONNode> N in m_Dict)
			{
				// The check only passes after the first pair has been appended, so no leading
				// separator is written.
				if (tmp.Length > 2)
					tmp += ", ";
				tmp += "\"" + JSONNode.Escape(N.Key) + "\"";
				tmp += ":" + (string)N.Value;
			}
			tmp += "}";
			return tmp;
		}
		
		public override string ToString (string aPrefix)
		{
			string tmp = "{ ";
			foreach (KeyValuePair<string, JSONNode> N in m_Dict)
			{
				if (tmp.Length > 3)
					tmp += ", ";
				tmp += "\n" + aPrefix+"   ";
				tmp += "\"" + JSONNode.Escape(N.Key) + "\"" + " : " + N.Value.ToString(aPrefix+"   ");
			}
			tmp += "\n" + aPrefix + "}";
			return tmp;
		}
		
		/// <summary>
		/// Writes the Class tag byte and the entry count, then for each entry the key as a
		/// BinaryWriter string followed by its value serialized recursively.
		/// </summary>
		public override void Serialize (System.IO.BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Class);
			aWriter.Write(m_Dict.Count);
			foreach(string K in m_Dict.Keys)
			{
				aWriter.Write(K);
				m_Dict[K].Serialize(aWriter);
			}
		}
	}
}
