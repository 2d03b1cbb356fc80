/*
 * Loads a named asset out of an AssetBundle with an asynchronous request run on a shared coroutine
 * runner, and wraps the result with its path for the base loader.
 */
using System.Collections;
using com.dravevik.general.promises;
using UnityEngine;

namespace com.dravevik.general.loading
{
    class AssetLoader : ThingLoader<LoadedAsset>
    {
        /// <summary>
        /// fromBundle must be a loaded bundle, since the coroutine calls LoadAssetAsync on it. The
        /// promise is resolved even when the asset is missing, giving a record whose asset is null;
        /// nothing here rejects it.
        /// </summary>
        protected override void ActuallyLoadThing(string path, Promise<object> promise, AssetBundle fromBundle = null)
        {
            StaticCoroutinableObject.StartACoroutine(LoadAssetCoroutine(path, fromBundle,
                
                delegate(object o)
                {
                    promise.Resolve(new LoadedAsset() { asset = o as Object, path = path });
                }));
        }

        protected override void ActuallyUnloadThing(LoadedAsset thing)
        {
            // Only clears the record's reference to the loaded object.
            thing.asset = null;
        }
        private IEnumerator LoadAssetCoroutine(string path, AssetBundle bundle, System.Action<object> onComplete)
        {
            AssetBundleRequest asyncop = bundle.LoadAssetAsync(path);
            yield return asyncop;
            if (asyncop.asset == null)
            {
                Debug.LogError("No asset found at: " + path);
            }
            onComplete(asyncop.asset);
        }
    }
}
