/*
 * Plain records for things a loader has brought in, each keyed by its path, plus LoadedCollection
 * to group arrays of them. LoadedScene shows or hides its scene by toggling the scene's first root
 * object.
 */
using UnityEngine;
using com.dravevik.general.promises;
using UnityEngine.SceneManagement;

namespace com.dravevik.general.loading
{
    public class LoadedThing
    {
        public string path;
        /// <summary>
        /// Count of current holders. A fresh record starts with its first holder, and
        /// ThingLoader.Unload releases it when the count drops to 0.
        /// </summary>
        public int sharedUsages = 1;
    }

    public class LoadedBundle : LoadedThing
    {
        public AssetBundle bundle;
    }

    public class LoadedScene : LoadedThing
    {
        public Scene scene;

        public void Show()
        {
            root.SetActive(true);
        }

        public void Hide()
        {
            root.SetActive(false);
        }

        public GameObject root
        {
            get
            {
                return scene.GetRootGameObjects()[0];
            }
        }
    }

    public class LoadedAsset : LoadedThing
    {
        public string bundlePath;
        public Object asset;
    }

    public class LoadedResource : LoadedThing
    {
        public Object resource;
    }

    public class LoadedCollection
    {
        public LoadedBundle[] bundles;
        public LoadedScene[] scenes;
        public LoadedAsset[] assets;
        public LoadedResource[] resources;
    }
}
