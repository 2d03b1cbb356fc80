using System.Runtime.Serialization;
using UnityEngine;

namespace com.dravevik.general.serialization
{
	/// <summary>
	/// A scene GameObject cannot live in a save file: only its name is written, and loading gives
	/// back null. The formatter then keeps an empty instance the engine never created, which
	/// reads as a missing (null) object.
	/// </summary>
	sealed class GameObjectSerializationSurrogate : ISerializationSurrogate
	{
		// Method called to serialize a GameObject
		public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
		{
			GameObject go = (GameObject)obj;
			info.AddValue("name", go.name);
		}

		// Method called to deserialize a GameObject
		public System.Object SetObjectData(System.Object obj, SerializationInfo info,
		                                   StreamingContext context, ISurrogateSelector selector)
		{
			return null;
		}
	}
}
