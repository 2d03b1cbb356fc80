/*
 * Loads scenes additively and hands each one back with its root objects switched off; a scene is
 * later either unloaded asynchronously or hidden.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using com.dravevik.general.loading;
using com.dravevik.general.loading;
using com.dravevik.general.promises;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.dravevik.general.loading
{
    class SceneLoader : ThingLoader<LoadedScene>
    {
        protected override void ActuallyLoadThing(string path, Promise<object> promise, AssetBundle fromBundle = null)
        {
            StaticCoroutinableObject.StartACoroutine(LoadSceneCoroutine(
                path,
                delegate(Scene o)
                {
                    // A scene that GetSceneByName could not find after loading is invalid and
                    // rejects the promise; unlike the asset and resource loaders, this one can
                    // fail.
                    if (o.IsValid())
                    {
                        promise.Resolve(new LoadedScene() {scene = o, path = path});
                    }
                    else
                    {
                        promise.Reject(new Exception("Failed to load scene " + path));
                    }
                }));
        }

        protected override void ActuallyUnloadThing(LoadedScene thing)
        {
            // Starts the unload without waiting for it to finish.
            SceneManager.UnloadSceneAsync(thing.scene);
        }

        protected override void DontUnloadThing(LoadedScene thing)
        {
            // The scene stays loaded and its Hide is called instead.
            thing.Hide();
        }

        public IEnumerator LoadSceneCoroutine(string scene, Action<Scene> onComplete)
        {
            // Only the last path segment names the scene: "Levels/Forest/Intro" loads "Intro".
            string sceneName = scene.Split('/').Last();
            // Additive mode keeps every scene that is already open.
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            var s = SceneManager.GetSceneByName(sceneName);
            // Polls once per frame until the scene reports loaded before its root objects are
            // touched. A scene that failed to load is never valid and goes to onComplete as it is.
            while (s.IsValid() && !s.isLoaded)
            {
                yield return new WaitForEndOfFrame();
            }
            if (s.IsValid())
            {
                // Root objects are switched off so the new scene neither draws nor updates until a
                // caller turns them back on.
                s.GetRootGameObjects().Each(o => { o.SetActive(false); });
            }
            onComplete(s);
        }
    }
}
