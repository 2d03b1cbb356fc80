/*
 * Keeps one copy of the character-and-camera prefab alive across scenes. Each MaraLoader that
 * wakes with loadMara set loads the prefab and builds the copy only if the static fields don't
 * hold them yet, then activates it. On destroy it deactivates the copy so the next loader can
 * reuse it. Static SetPosition forwards to that shared copy, so a loader's Awake must have run
 * first.
 */
using UnityEngine;

namespace Code.com.dravevik.crowcountry
{
    public class MaraLoader : MonoBehaviour
    {
        public bool loadMara = true;
        /// <summary>
        /// Static, so the prefab and its instance are shared by every MaraLoader in every scene.
        /// </summary>
        private static GameObject _loadedMara;
        private static CharacterAndCamera _maraInstance;
        private static bool _keepAlive = true;

        public void Awake()
        {
            if (loadMara == false) return;
            if (_loadedMara == null) LoadMara();
            if (_maraInstance == null) InstantiateMara();
            _maraInstance.Activate();
        }

        private void OnDestroy()
        {
            if (_maraInstance != null)
            {
                if (_keepAlive)
                {
                    _maraInstance.Deactivate();
                }
                else
                {
                    _maraInstance = null;
                }
            }
        }

        private void LoadMara()
        {
            _loadedMara = Resources.Load<GameObject>("CharacterCameraPrefab");
        }
        private void InstantiateMara()
        {
            // transform.root has no parent by definition, so this passes null and the copy is
            // created at scene top level, which DontDestroyOnLoad needs.
            GameObject instantiatedObject = Instantiate(_loadedMara, transform.root.parent);
            // Created inactive; Awake activates it through CharacterAndCamera.Activate.
            instantiatedObject.SetActive(false);
            if (_keepAlive)
            {
                DontDestroyOnLoad(instantiatedObject);
            }
            _maraInstance = instantiatedObject.GetComponent<CharacterAndCamera>();
        }

        public static void SetPosition(Transform startPoint, float rotationCharacter, float rotationCamera)
        {
            _maraInstance.SetPosition(startPoint, rotationCharacter, rotationCamera);
        }
    }
}
