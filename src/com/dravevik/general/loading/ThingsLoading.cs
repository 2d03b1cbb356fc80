/*
 * Loads things by path and counts how many holders share each one. ThingLoader keeps loaded
 * records in a list with a path-to-index lookup, and subclasses supply the actual load and unload.
 * LoadThings hands back a promise of raw objects; the caller then passes those to AddThings, which
 * casts them to T and, with keepLoaded, registers them so later loads of the same path reuse the
 * record. Unload decrements each record's count and releases it only at zero. BundleLoader loads
 * asset bundles from files in a coroutine.
 */
using System.Collections.Generic;
using com.dravevik.general.promises;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using System;
using System.Linq;

namespace com.dravevik.general.loading
{
    internal abstract class ThingLoader<T> where T : LoadedThing
    {
        public List<T> things = new List<T>();
        /// <summary>
        /// Maps a path to its index in things. It is rebuilt after every add or removal, because
        /// removing an item shifts the indices of later ones.
        /// </summary>
        public Dictionary<string, int> lookup = new Dictionary<string, int>();

        public T GetThing(string path)
        {
            // Returns null for an unknown path, which LoadThing reads as not loaded yet.
            if (things == null || things.Count == 0 || !lookup.ContainsKey(path))
            {
                return default(T);
            }

            return things[lookup[path]];
        }

        private void RefreshLookup()
        {
            lookup.Clear();

            for (int i = 0; i < things.Count; i++)
            {
                if (things[i] != null)
                {
                    lookup[things[i].path] = i;
                }
            }
        }

        public T[] AddThings(IEnumerable<object> newThings, bool keepLoaded = false)
        {
            // Every item must be a T or the cast throws, and null input gives null. Without
            // keepLoaded the records are returned but not stored, so GetThing will not find them
            // later.
            T[] added = newThings != null ? Array.ConvertAll(newThings.ToArray(), item => (T)item) : null;

            if (added != null && keepLoaded)
            {
                for (int i = 0; i < added.Length; i++)
                {
                    // A record that LoadThing returned from the cache is already in the list, so
                    // this check keeps it from being added twice.
                    if (!things.Contains(added[i]))
                    {
                        things.Add(added[i]);
                    }
                }

                RefreshLookup();
            }

            return added;
        }

        public IPromise<IEnumerable<object>> LoadThings(string[] thingsToLoad, AssetBundle fromBundle = null)
        {
            if (thingsToLoad == null || thingsToLoad.Length == 0)
            {
                // Null or empty input resolves with null rather than an empty sequence.
                return Promise<IEnumerable<object>>.Resolved(null);
            }

            List<IPromise<object>> promises = new List<IPromise<object>>(thingsToLoad.Length);

            for (int i = 0, count = thingsToLoad.Length; i < count; i++)
            {
                promises.Add(LoadThing(thingsToLoad[i], fromBundle));
            }

            // Combines the per-path promises into one.
            return Promise<object>.All(promises);
        }

        private IPromise<object> LoadThing(string path, AssetBundle fromBundle = null)
        {
            if (string.IsNullOrEmpty(path))
            {
                // An empty path resolves with null, so the results can hold nulls beside records.
                return Promise<object>.Resolved(null);
            }

            Promise<object> promise = new Promise<object>();

            T thing = GetThing(path);

            if (thing != null)
            {
                // A cached record is shared: its count goes up and the same instance is returned.
                // Example: loaded once (count 1) and requested again, the count becomes 2.
                thing.sharedUsages++;
                promise.Resolve(thing);
            }
            else
            {
                ActuallyLoadThing(path, promise, fromBundle);
            }

            return promise;
        }

        protected abstract void ActuallyLoadThing(string path, Promise<object> promise, AssetBundle fromBundle = null);

        public void Unload(T[] thingList)
        {
            if (thingList != null)
            {
                for (int i = 0; i < thingList.Length; i++)
                {
                    if (thingList[i] != null)
                    {
                        thingList[i].sharedUsages--;

                        // Only the last holder's release unloads. Example: count 2 drops to 1, so
                        // DontUnloadThing runs instead.
                        if (thingList[i].sharedUsages == 0)
                        {
                            ActuallyUnloadThing(thingList[i]);
                            things.Remove(thingList[i]);
                            RefreshLookup();
                        }
                        else
                        {
                            DontUnloadThing(thingList[i]);
                        }
                    }
                }
            }
        }

        protected virtual void ActuallyUnloadThing(T thing)
        {
        }

        protected virtual void DontUnloadThing(T thing)
        {
        }
    }

    internal class BundleLoader : ThingLoader<LoadedBundle>
    {
        protected override void ActuallyLoadThing(string path, Promise<object> promise, AssetBundle fromBundle = null)
        {
            StaticCoroutinableObject.StartACoroutine(LoadBundleCoroutine(path, o =>
            {
                if (o)
                {
                    // The new record starts at sharedUsages 1 for this first request.
                    promise.Resolve(new LoadedBundle { bundle = o, path = path });
                }
                else
                {
                    promise.Reject(new Exception("Failed to load asset bundle " + path));
                }
            }));
        }

        protected override void ActuallyUnloadThing(LoadedBundle thing)
        {
            Debug.Log("Unloaded AssetBundle " + thing.path);

            // Passing true also destroys objects already loaded from the bundle.
            thing.bundle.Unload(true);
        }

        private IEnumerator LoadBundleCoroutine(string path, Action<AssetBundle> onComplete)
        {
            // The bundle file is found at the current bundle folder from LoadingManager, then a
            // slash, then the given relative path.
            string thisBundleURL = LoadingManager.GetCurrentAssetBundlePath() + "/" + path;

            AssetBundleCreateRequest request;

            request = AssetBundle.LoadFromFileAsync(thisBundleURL);
            yield return request;

            Debug.Log("Loaded AssetBundle " + path);

            // On failure onComplete gets null, which rejects the promise.
            if (!request.assetBundle)
            {
                Debug.Log("Failed to load asset bundle " + path);
                onComplete.Invoke(null);
            }
            else
            {
                onComplete.Invoke(request.assetBundle);
            }
        }
    }
}
