// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): Resources, AssetBundle, SceneManager and Scene, served from what the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static void Register(string path, Object asset)
        {
            Engine.MakeAsset(asset);
            assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object => Find(path) as T;

        // Completes on the next frame.
        public static ResourceRequest LoadAsync(string path)
        {
            var r = new ResourceRequest();
            Engine.Later(() => { r.asset = Find(path); r.Done(); });
            return r;
        }

        static Object Find(string path) => assets.TryGetValue(path, out var a) && a ? a : null;
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundle : Object
    {
        internal static readonly Dictionary<string, Object[]> files = new Dictionary<string, Object[]>();
        readonly Object[] content;

        AssetBundle(Object[] content) { this.content = content; }

        static string Key(string path) => Path.GetFullPath(path);

        public static void Register(string path, params Object[] assets)
        {
            foreach (var a in assets) Engine.MakeAsset(a);
            files[Key(path)] = assets;
        }

        // Completes on the next frame; the bundle is null when no file exists at the path.
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var r = new AssetBundleCreateRequest();
            Engine.Later(() =>
            {
                if (File.Exists(path))
                {
                    files.TryGetValue(Key(path), out var assets);
                    // A file that exists but was never registered opens as an empty bundle,
                    // whereas Unity fails to load a file that is not an asset bundle.
                    r.assetBundle = new AssetBundle(assets ?? new Object[0]) { name = Path.GetFileName(path) };
                }
                else Debug.LogError("Unable to open archive file: " + path);
                r.Done();
            });
            return r;
        }

        // Assets are found by name, or by the file name of an asset path, ignoring case.
        public AssetBundleRequest LoadAssetAsync(string name)
        {
            var r = new AssetBundleRequest();
            string file = Path.GetFileNameWithoutExtension(name);
            Engine.Later(() =>
            {
                if (!destroyed)
                    r.asset = content.FirstOrDefault(o => o && (string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(o.name, file, StringComparison.OrdinalIgnoreCase)));
                r.Done();
            });
            return r;
        }

        // The registered assets belong to the host, so unloading only closes the bundle.
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name => SceneManager.Get(handle)?.name;
        public bool isLoaded => SceneManager.Get(handle)?.loaded == true;
        public bool IsValid() => SceneManager.Get(handle) != null;
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return IsValid() ? GameObject.all.Where(g => g.transform.parent == null && g.sceneHandle == h).ToArray() : new GameObject[0];
        }
        internal int Handle => handle;
    }

    public static class SceneManager
    {
        internal class Data { public string name; public bool loaded; }
        internal const int DontDestroy = -1;
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<int, Data> scenes = new Dictionary<int, Data>();
        static int next;
        // The scene that new GameObjects go to.
        internal static int current;

        static SceneManager() => Clear();

        internal static Data Get(int handle) => scenes.TryGetValue(handle, out var d) ? d : null;

        internal static void Clear()
        {
            builders.Clear();
            scenes.Clear();
            scenes[DontDestroy] = new Data { name = "DontDestroyOnLoad", loaded = true };
            next = 1;
            current = New("Main");
            scenes[current].loaded = true;
        }

        static int New(string name) { scenes[next] = new Data { name = name }; return next++; }

        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        public static Scene GetSceneByName(string name)
        {
            foreach (var kv in scenes) if (kv.Key != DontDestroy && kv.Value.name == name) return new Scene(kv.Key);
            return default;
        }

        // The builder runs on the next frame; the objects it creates belong to the new scene.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!builders.TryGetValue(sceneName, out var build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            Engine.Later(() =>
            {
                if (mode == LoadSceneMode.Single) foreach (var h in scenes.Keys.Where(k => k != DontDestroy).ToList()) Unload(h);
                int handle = New(sceneName), was = current;
                current = handle;
                try { build(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { if (mode == LoadSceneMode.Additive) current = was; }
                scenes[handle].loaded = true;
                op.Done();
            });
            return op;
        }

        // Destroys the scene's objects on the next frame.
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid()) return null;
            var op = new AsyncOperation();
            Engine.Later(() => { Unload(scene.Handle); op.Done(); });
            return op;
        }

        static void Unload(int handle)
        {
            foreach (var g in new Scene(handle).GetRootGameObjects()) Engine.DestroyNow(g);
            scenes.Remove(handle);
        }
    }
}
