/*
 * Lets a .NET formatter that accepts an ISerializationSurrogate store a UnityEngine Vector4 as
 * four floats named x, y, z and w, and rebuild it from them.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace com.dravevik.general.serialization
{
	internal sealed class Vector4SerializationSurrogate : ISerializationSurrogate
	{
		// Method called to serialize a Vector4 object
		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
            Vector4 v3 = (Vector4)obj;
            info.AddValue("x", v3.x);
			info.AddValue("y", v3.y);
            info.AddValue("z", v3.z);
            info.AddValue("w", v3.w);
            Debug.Log(v3);
        }

		// Method called to deserialize a Vector4 object
		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
            Vector4 v3 = (Vector4)obj;
            v3.x = (float)info.GetValue("x", typeof(float));
            v3.y = (float)info.GetValue("y", typeof(float));
            v3.z = (float)info.GetValue("z", typeof(float));
            v3.w = (float)info.GetValue("w", typeof(float));
            // Vector4 is a struct, so v3 is an unboxed copy; the filled value is boxed again and
            // returned as the result.
            obj = v3;
            return obj;
        }
	}
}
