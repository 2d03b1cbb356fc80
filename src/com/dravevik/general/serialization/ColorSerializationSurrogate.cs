/*
 * Lets a .NET formatter store a UnityEngine.Color by writing its four float channels under the
 * keys r, g, b and a, and rebuilding the Color from those keys.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace com.dravevik.general.serialization
{
	sealed class ColorSerializationSurrogate : ISerializationSurrogate 
	{
		// Method called to serialize a Color object
		public void GetObjectData (System.Object obj,SerializationInfo info, StreamingContext context)
		{
			Color col = (Color)obj;
			info.AddValue("r", col.r);
			info.AddValue("g", col.g);
			info.AddValue("b", col.b);
			info.AddValue("a", col.a);
		}
		
		// Method called to deserialize a Color object
		public System.Object SetObjectData (System.Object obj, SerializationInfo info, 
		                                    StreamingContext context, ISurrogateSelector selector)
		{
			Color col = (Color)obj;
			col.r = (float)info.GetValue("r", typeof(float));
			col.g = (float)info.GetValue("g", typeof(float));
			col.b = (float)info.GetValue("b", typeof(float));
			col.a = (float)info.GetValue("a", typeof(float));
			// Color is a struct, so the edits above changed an unboxed copy; that copy is what
			// must be returned.
			obj = col;
			return obj;
		}
	}
}
