using UnityEngine;

namespace com.dravevik.general.utils
{
	/// <summary>
	/// Sets newParent as transform.parent onAwake.
	/// </summary>
	public class RuntimeReparent : MonoBehaviour 
	{
		public Transform newParent;

        void Awake()
        {
            // A null newParent moves this object to the scene root.
            transform.parent = newParent;
        }
    }
}
