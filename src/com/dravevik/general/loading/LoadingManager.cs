/*
 * Static front for four loaders (bundles, scenes, assets and resources), created once and shared
 * by every caller. Each Load method asks one loader for its items and passes the results back to
 * that loader's AddThings with keepLoaded. It then wraps them in a LoadedCollection with only the
 * matching field set. LoadAll chains the loaders: bundles come first, the first loaded bundle
 * becomes the source for scenes and assets, and then scenes, assets and resources load together.
 * The Unload methods hand records back to the matching loader and resolve at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.dravevik.general.loading.bundlehelpers;
using com.dravevik.general.loading;
using com.dravevik.general.promises;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;


namespace com.dravevik.general.loading
{
    public class LoadingManager
    {
        private static readonly BundleLoader _bundles = new BundleLoader();
        private static readonly SceneLoader _scenes = new SceneLoader();
        private static readonly AssetLoader _assets = new AssetLoader();
        private static readonly ResourceLoader _resources = new ResourceLoader();
        
        /// <summary>
        /// Set to the first requested scene name when LoadScenes is called, or once bundles finish
        /// in LoadAll; it is not cleared if that scene then fails to load.
        /// </summary>
        private static string _lastSceneLoaded;

        public static string lastSceneLoaded
        {
            get { return _lastSceneLoaded; }
        }

        /// <summary>
        /// Builds the platform bundle folder under Application.streamingAssetsPath; WIN, for
        /// example, gives streamingAssetsPath + "/AssetBundles/StandaloneWindows". A target with no
        /// case answers null.
        /// </summary>
        public static string GetAssetBundlePathFromTarget(AssetBundleTarget target)
        {
            string url = null;
            switch (target)
            {
                case AssetBundleTarget.IOS:
                    url = Application.streamingAssetsPath + "/AssetBundles/iOS";
                    break;
                case AssetBundleTarget.ANDROID:
                    url = Application.streamingAssetsPath + "/AssetBundles/Android";
                    break;
                case AssetBundleTarget.WIN:
                    url = Application.streamingAssetsPath + "/AssetBundles/StandaloneWindows";
                    break;
                case AssetBundleTarget.OSX:
                    url = Application.streamingAssetsPath + "/AssetBundles/OSX";
                    break;
                case AssetBundleTarget.TVOS:
                    url = Application.streamingAssetsPath + "/AssetBundles/tvOS";
                    break;
                case AssetBundleTarget.SWITCH:
                    url = Application.streamingAssetsPath + "/AssetBundles/Switch";
                    break;
                case AssetBundleTarget.PS4:
                    url = Application.streamingAssetsPath + "/AssetBundles/PS4";
                    break;
                case AssetBundleTarget.XBO:
                    url = Application.streamingAssetsPath + "/AssetBundles/GCXbO";
                    break;
            }

            return url;
        }

        /// <summary>
        /// Answers with the bundle folder of the platform that is running; a platform with no
        /// folder of its own uses the Windows one.
        /// </summary>
        public static string GetCurrentAssetBundlePath()
        {
            // The macOS editor shares the OSX folder with the macOS player.
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return GetAssetBundlePathFromTarget(AssetBundleTarget.IOS);
                case RuntimePlatform.Android:
                    return GetAssetBundlePathFromTarget(AssetBundleTarget.ANDROID);
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return GetAssetBundlePathFromTarget(AssetBundleTarget.OSX);
                case RuntimePlatform.tvOS:
                    return GetAssetBundlePathFromTarget(AssetBundleTarget.TVOS);
                case RuntimePlatform.Switch:
                    return GetAssetBundlePathFromTarget(AssetBundleTarget.SWITCH);
                case RuntimePlatform.PS4:
                    return GetAssetBundlePathFromTarget(AssetBundleTarget.PS4);
                case RuntimePlatform.XboxOne:
                    return GetAssetBundlePathFromTarget(AssetBundleTarget.XBO);
            }
            // Reached by every unlisted platform, the Windows editor and player included.
            return GetAssetBundlePathFromTarget(AssetBundleTarget.WIN);
        }

        /// <summary>
        /// Resolves with one LoadedCollection holding all four kinds of record; keepLoaded is
        /// handed unchanged to every AddThings call.
        /// </summary>
        public static IPromise<object> LoadAll(string[] bundlesToLoad, string[] scenesToLoad = null,
            string[] assetsToLoad = null, string[] resourcesToLoad = null, bool keepLoaded = false)
        {
            return _bundles.LoadThings(bundlesToLoad).Then(delegate(IEnumerable<object> o)
            {
                LoadedBundle loadedBundle = null;
                AssetBundle bundle = null;
                // The bundle results are read as an array. If they are something else or empty, no
                // bundle is picked and scenes and assets load with a null bundle.
                var orangle = o as object[];
                if (orangle != null && orangle.Length > 0)
                {
                    // Only the first bundle is the source for scenes and assets; any further
                    // bundles are loaded and returned but not searched.
                    loadedBundle = orangle[0] as LoadedBundle;
                }

                if (loadedBundle != null)
                {
                    bundle = loadedBundle.bundle;
                }

                if (scenesToLoad != null && scenesToLoad.Length > 0)
                {
                    // Recorded once bundles are done, before the scenes start loading.
                    _lastSceneLoaded = scenesToLoad[0];
                }

                // The bundle results are wrapped in an already-resolved promise so that All yields
                // them at index 0, followed by scenes, assets and resources. Resources take no
                // bundle. The next step reads the four results by these positions, so this order
                // must stay the same in both places.
                return Promise<IEnumerable<object>>.All(
                    Promise<IEnumerable<object>>.Resolved(o),
                    _scenes.LoadThings(scenesToLoad, bundle),
                    _assets.LoadThings(assetsToLoad, bundle),
                    _resources.LoadThings(resourcesToLoad));
            }).Then(delegate(IEnumerable<IEnumerable<object>> o)
            {
                // Reuses the sequence when it already is an array and copies it otherwise, so it
                // can be indexed 0 to 3.
                IEnumerable<object>[] collections = o as IEnumerable<object>[] ?? o.ToArray();
                return Promise<object>.Resolved(new LoadedCollection()
                {
                    bundles = _bundles.AddThings(collections[0], keepLoaded),
                    scenes = _scenes.AddThings(collections[1], keepLoaded),
                    assets = _assets.AddThings(collections[2], keepLoaded),
                    resources = _resources.AddThings(collections[3], keepLoaded)
                });
            });
        }

        /// <summary>
        /// Like LoadAll for bundles alone; the collection has only bundles set and its other fields
        /// stay null.
        /// </summary>
        public static IPromise<object> LoadBundles(string[] bundlesToLoad, bool keepLoaded = false)
        {
            return _bundles.LoadThings(bundlesToLoad).Then(delegate(IEnumerable<object> o)
            {
                return Promise<object>.Resolved(new LoadedCollection() {bundles = _bundles.AddThings(o, keepLoaded)});
            });
        }

        /// <summary>
        /// SceneLoader's load step loads each scene by name and does not read fromBundle.
        /// </summary>
        public static IPromise<object> LoadScenes(string[] scenesToLoad, AssetBundle fromBundle = null, bool keepLoaded = false)
        {
            if (scenesToLoad != null && scenesToLoad.Length > 0)
            {
                // Set before loading starts, so it names the scene even if that load then fails.
                _lastSceneLoaded = scenesToLoad[0];
            }

            return _scenes.LoadThings(scenesToLoad, fromBundle).Then(delegate(IEnumerable<object> o)
            {
                return Promise<object>.Resolved(new LoadedCollection() {scenes = _scenes.AddThings(o, keepLoaded)});
            });
        }
        
        /// <summary>
        /// Each named asset is read from fromBundle, which the asset loader needs to be a loaded
        /// bundle.
        /// </summary>
        public static IPromise<object> LoadAssets(string[] assetsToLoad, AssetBundle fromBundle = null, bool keepLoaded = false)
        {
            return _assets.LoadThings(assetsToLoad, fromBundle).Then(delegate(IEnumerable<object> o)
            {
                return Promise<object>.Resolved(new LoadedCollection() {assets = _assets.AddThings(o, keepLoaded)});
            });
        }
        
        /// <summary>
        /// Loads from Resources by path; no bundle is involved.
        /// </summary>
        public static IPromise<object> LoadResources(string[] resourcesToLoad, bool keepLoaded = false)
        {
            return _resources.LoadThings(resourcesToLoad).Then(delegate(IEnumerable<object> o)
            {
                return Promise<object>.Resolved(new LoadedCollection() {resources = _resources.AddThings(o, keepLoaded)});
            });
        }

        /// <summary>
        /// A null collection is skipped, and any null field inside it is passed to Unload as it is.
        /// The promise resolves before any scene unload has finished.
        /// </summary>
        public static IPromise<object> UnloadAll(LoadedCollection collection)
        {
            if (collection != null)
            {
                if (_bundles != null)
                {
                    _bundles.Unload(collection.bundles);
                }
                if (_scenes != null)
                {
                    _scenes.Unload(collection.scenes);
                }

                if (_assets != null)
                {
                    _assets.Unload(collection.assets);
                }

                if (_resources != null)
                {
                    _resources.Unload(collection.resources);
                }
            }

            return Promise<object>.Resolved(null);
        }

        /// <summary>
        /// This wrapper and the three below pass the records straight to one loader and resolve at
        /// once with null.
        /// </summary>
        public static IPromise<object> UnloadBundles(params LoadedBundle[] bundles)
        {
            _bundles.Unload(bundles);
            return Promise<object>.Resolved(null);
        }

        public static IPromise<object> UnloadScenes(params LoadedScene[] scenes)
        {
            _scenes.Unload(scenes);
            return Promise<object>.Resolved(null);
        }
        
        public static IPromise<object> UnloadAssets(params LoadedAsset[] assets)
        {
            _assets.Unload(assets);
            return Promise<object>.Resolved(null);
        }
        
        public static IPromise<object> UnloadResources(params LoadedResource[] resources)
        {
            _resources.Unload(resources);
            return Promise<object>.Resolved(null);
        }
    }
}
