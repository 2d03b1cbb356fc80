using System.Runtime.Serialization;
using Object = UnityEngine.Object;

namespace com.dravevik.general.serialization
{
	/// <summary>
	/// A scene or asset Object cannot live in a save file: only its name is written, and loading
	/// gives back null. The formatter then keeps an empty instance the engine never created,
	/// which reads as a missing (null) object.
	/// </summary>
	class ObjectSerializationSurrogate : ISerializationSurrogate
	{
		// Method called to serialize an Object
		public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
		{
			Object o = (Object)obj;
			info.AddValue("name", o.name);
		}

		// Method called to deserialize an Object
		public System.Object SetObjectData(System.Object obj, SerializationInfo info,
		                                   StreamingContext context, ISurrogateSelector selector)
		{
			return null;
		}
	}
}
