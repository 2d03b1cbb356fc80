/*
 * Lets a .NET formatter store a Vector3 as three floats under the keys x, y and z and restore it
 * from them; serializing also logs the vector to the Unity console.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace com.dravevik.general.serialization
{
	sealed class Vector3SerializationSurrogate: ISerializationSurrogate {
		
		// Method called to serialize a Vector3 object
		public void GetObjectData(System.Object obj,
		                          SerializationInfo info, StreamingContext context) {
		
			Vector3 v3 = (Vector3)obj;
			info.AddValue("x", v3.x);
			info.AddValue("y", v3.y);
			info.AddValue("z", v3.z);

			Debug.Log ((Vector3)obj);
		}
		
		// Method called to deserialize a Vector3 object
		public System.Object SetObjectData(System.Object obj, 
		                                   SerializationInfo info, StreamingContext context, 
		                                   ISurrogateSelector selector) 
		{
			Vector3 v3 = (Vector3)obj;
			v3.x = (float)info.GetValue("x", typeof(float));
			v3.y = (float)info.GetValue("y", typeof(float));
			v3.z = (float)info.GetValue("z", typeof(float));
			// Vector3 is a struct, so the changed unboxed copy must be returned; obj itself was
			// not modified.
			obj = v3;
			return obj;
		}
	}
}
