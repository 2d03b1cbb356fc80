using System.Collections.Generic;
using UnityEngine;

// Caches scene objects for easy access from the inspector
public class ObjectCache : MonoBehaviour
{
	/// <summary>
	/// Holds references only; nothing here changes them. GetCacheAs reads them back by type.
	/// </summary>
	public Object[] objects;

	/// <summary>
	/// The cached objects that are a T, in cache order; others and empty slots are skipped.
	/// </summary>
	public T[] GetCacheAs<T>() where T : Object
	{
		List<T> cached = new List<T>();
		if (objects != null)
		{
			for (int i = 0; i < objects.Length; i++)
			{
				T cachedObject = objects[i] as T;
				if (cachedObject != null)
				{
					cached.Add(cachedObject);
				}
			}
		}
		return cached.ToArray();
	}
}
