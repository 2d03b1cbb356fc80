/*
 * On its first LateUpdate, statically batches the meshes under this object once; the flag prevents
 * repeating.
 */
using UnityEngine;

namespace com.dravevik.general.utils
{
	public class RuntimeStatic : MonoBehaviour 
	{
        #region Private Members
        bool _hasCached = false;
        #endregion

        void LateUpdate () 
        {
            if (!_hasCached)
            {
                _hasCached = true;
                StaticBatchingUtility.Combine(gameObject);
            }
        }
    }
}
