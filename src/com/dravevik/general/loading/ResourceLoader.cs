/*
 * Loads from the Resources folders with Resources.LoadAsync on a shared coroutine runner and wraps
 * the object with its path.
 */
using System.Collections;
using com.dravevik.general.promises;
using UnityEngine;

namespace com.dravevik.general.loading
{
    class ResourceLoader : ThingLoader<LoadedResource>
    {
        /// <summary>
        /// fromBundle is ignored. A missing resource only logs a warning and still resolves, with
        /// resource set to null.
        /// </summary>
        protected override void ActuallyLoadThing(string path, Promise<object> promise, AssetBundle fromBundle = null)
        {
            StaticCoroutinableObject.StartACoroutine(LoadResourceCoroutine(path,
                
                delegate(object o)
                {
                    promise.Resolve(new LoadedResource() { resource = o as Object, path = path });
                }));
        }

        protected override void ActuallyUnloadThing(LoadedResource thing)
        {
            // Only clears the record's reference to the loaded object.
            thing.resource = null;
        }
        private IEnumerator LoadResourceCoroutine(string path, System.Action<object> onComplete)
        {
            ResourceRequest asyncop = Resources.LoadAsync(path);
            yield return asyncop;
            if (asyncop.asset == null)
            {
                Debug.LogWarning("No asset found at: " + path);
            }
            onComplete(asyncop.asset);
        }
    }
}
