using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace I2.Loc.SimpleJSON
{
	/// <summary>
	/// Base of every JSON node. A plain node has no children and no value: index reads give null,
	/// writes and adds are ignored. JSONArray, JSONClass, JSONData and JSONLazyCreator override
	/// what applies to them.
	/// </summary>
	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }

		public virtual JSONNode this[string aKey] { get { return null; } set { } }

		public virtual string Value { get { return ""; } set { } }

		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem) { }

		// Keyless add: arrays append, objects store under a new GUID key.
		public virtual void Add(JSONNode aItem)
		{
			Add("", aItem);
		}

		public virtual JSONNode Remove(string aKey) { return null; }

		public virtual JSONNode Remove(int aIndex) { return null; }

		public virtual JSONNode Remove(JSONNode aNode) { return null; }

		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public override string ToString()
		{
			return "JSONNode";
		}

		// Indented form; nodes without children print the same as ToString().
		public virtual string ToString(string aPrefix)
		{
			return ToString();
		}

		// A node with no content writes nothing.
		public virtual void Serialize(System.IO.BinaryWriter aWriter) { }

		#region typed values
		// Reads parse Value with the invariant culture and give 0 / false when it does not parse;
		// writes store the invariant text in Value.
		public virtual int AsInt
		{
			get
			{
				int v;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual float AsFloat
		{
			get
			{
				float v;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
			}
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}

		public virtual double AsDouble
		{
			get
			{
				double v;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
			}
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}

		public virtual bool AsBool
		{
			get
			{
				bool v;
				return bool.TryParse(Value, out v) && v;
			}
			set { Value = value ? "true" : "false"; }
		}

		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		public virtual JSONClass AsObject { get { return this as JSONClass; } }
		#endregion

		#region operators
		public static implicit operator JSONNode(string s)
		{
			return new JSONData(s);
		}

		/// <summary>
		/// Gives the node's JSON text (what ToString() prints, so a string value comes back quoted);
		/// read Value for the raw text. A missing node gives null.
		/// </summary>
		public static implicit operator string(JSONNode d)
		{
			return (d == null) ? null : d.ToString();
		}

		// A JSONLazyCreator stands for a missing node, so it equals null (and any other missing
		// node); everything else compares by reference.
		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b))
				return true;
			bool aNull = a is null || a is JSONLazyCreator;
			bool bNull = b is null || b is JSONLazyCreator;
			return aNull && bNull;
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		#endregion

		/// <summary>
		/// Escapes text for use inside a quoted JSON string: backslash, quote, and the control
		/// characters (\b \f \n \r \t by name, the rest as \uXXXX).
		/// </summary>
		public static string Escape(string aText)
		{
			if (aText == null)
				return "";
			StringBuilder sb = new StringBuilder(aText.Length + 8);
			foreach (char c in aText)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\"': sb.Append("\\\""); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Parses JSON text: objects become JSONClass, arrays JSONArray, and every value (quoted
		/// string or bare token such as a number, true, false or null) a JSONData holding its text.
		/// Empty or blank text gives null; malformed text throws FormatException.
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null)
				return null;
			int i = 0;
			SkipSpace(aJSON, ref i);
			if (i >= aJSON.Length)
				return null;
			JSONNode root = ParseValue(aJSON, ref i);
			SkipSpace(aJSON, ref i);
			if (i < aJSON.Length)
				throw Error(aJSON, i, "unexpected text after the end");
			return root;
		}

		private static JSONNode ParseValue(string s, ref int i)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length)
				throw Error(s, i, "value expected");
			char c = s[i];
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == '}')
				{
					i++;
					return obj;
				}
				while (true)
				{
					SkipSpace(s, ref i);
					if (i >= s.Length)
						throw Error(s, i, "key expected");
					string key = s[i] == '"' ? ReadString(s, ref i) : ReadToken(s, ref i);
					SkipSpace(s, ref i);
					if (i >= s.Length || s[i] != ':')
						throw Error(s, i, "':' expected");
					i++;
					obj.Add(key, ParseValue(s, ref i));
					if (EndOfList(s, ref i, '}'))
						return obj;
				}
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ']')
				{
					i++;
					return arr;
				}
				while (true)
				{
					arr.Add(ParseValue(s, ref i));
					if (EndOfList(s, ref i, ']'))
						return arr;
				}
			}
			if (c == '"')
				return new JSONData(ReadString(s, ref i));
			return new JSONData(ReadToken(s, ref i));
		}

		// After an item: ',' means another follows (false), the closing bracket ends the list (true).
		private static bool EndOfList(string s, ref int i, char close)
		{
			SkipSpace(s, ref i);
			if (i < s.Length && s[i] == ',')
			{
				i++;
				return false;
			}
			if (i < s.Length && s[i] == close)
			{
				i++;
				return true;
			}
			throw Error(s, i, "',' or '" + close + "' expected");
		}

		// Reads a quoted string starting at the opening quote; i ends after the closing quote.
		private static string ReadString(string s, ref int i)
		{
			StringBuilder sb = new StringBuilder();
			int start = i;
			i++;
			while (i < s.Length)
			{
				char c = s[i++];
				if (c == '"')
					return sb.ToString();
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if (i >= s.Length)
					break;
				char e = s[i++];
				switch (e)
				{
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						int code;
						if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
							throw Error(s, i, "four hex digits expected after \\u");
						sb.Append((char)code);
						i += 4;
						break;
					// \" \\ \/ and any other escaped character stand for themselves.
					default: sb.Append(e); break;
				}
			}
			throw Error(s, start, "unterminated string");
		}

		// A bare token runs up to whitespace or a structural character.
		private static string ReadToken(string s, ref int i)
		{
			int start = i;
			while (i < s.Length && !char.IsWhiteSpace(s[i]) && "{}[],:\"".IndexOf(s[i]) < 0)
				i++;
			if (i == start)
				throw Error(s, i, "unexpected '" + s[i] + "'");
			return s.Substring(start, i - start);
		}

		private static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i]))
				i++;
		}

		private static FormatException Error(string s, int i, string what)
		{
			return new FormatException("JSON parse error at " + i + ": " + what);
		}
	}
}
