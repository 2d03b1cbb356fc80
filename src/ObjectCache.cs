using UnityEngine;

// Caches scene objects for easy access from the inspector
public class ObjectCache : MonoBehaviour
{
	/// <summary>
	/// Holds references only; nothing here reads or changes them.
	/// </summary>
	public Object[] objects;
}
