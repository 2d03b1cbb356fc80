namespace I2.Loc.SimpleJSON
{
	/// <summary>
	/// Leaf node holding one value as text. Quoted strings and bare tokens (numbers, true, false,
	/// null) are all kept as their text, so they print back as quoted strings.
	/// </summary>
	public class JSONData : JSONNode
	{
		private string m_Data;

		public JSONData(string aData)
		{
			m_Data = aData;
		}

		public override string Value
		{
			get { return m_Data; }
			set { m_Data = value; }
		}

		// A null value (from a null string) prints as a JSON null.
		public override string ToString()
		{
			if (m_Data == null)
				return "null";
			return "\"" + Escape(m_Data) + "\"";
		}

		/// <summary>
		/// Layout: Value tag byte, then the text as a length-prefixed string ("" for null).
		/// </summary>
		public override void Serialize(System.IO.BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Value);
			aWriter.Write(m_Data ?? "");
		}
	}
}
