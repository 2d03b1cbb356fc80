/*
 * Applies per-renderer shader values through a MaterialPropertyBlock, leaving the shared material
 * untouched. Subclasses write their values in SetProperties and can read defaults from the
 * material in GetProperties. The component looks for the renderer on awake and keeps retrying each
 * update until it is found, and it runs in edit mode.
 */
using UnityEngine;

namespace com.dravevik.general.materials
{
    [ExecuteInEditMode]
    public abstract class AbstractPropertyBlockSettings : MonoBehaviour
    {
        public bool setOnUpdate;

        protected bool _hasFoundRenderer;
        protected Renderer _renderer;
        protected MaterialPropertyBlock _materialPropertyBlock;

        public abstract void SetProperties (MaterialPropertyBlock propBlock);
        public abstract void GetProperties(Material material);

        public virtual void Awake()
        {
            FindRenderer();
        }

        public virtual void Update()
        {
            if (!_hasFoundRenderer)
            {
                FindRenderer();
            }
        }

        protected virtual void OnValidate()
        {
            if (!_hasFoundRenderer)
            {
                FindRenderer();
            }

            if (setOnUpdate)
            {
                DoPropertyBlock();
            }
        }

        private void FindRenderer()
        {
            _renderer = GetComponent<Renderer>();
            // A fresh block is made on each search and applied straight away once a renderer
            // exists.
            _materialPropertyBlock = new MaterialPropertyBlock();
            _hasFoundRenderer = _renderer != null;
            DoPropertyBlock();
        }

        public void GrabProps()
        {
            FindRenderer();

            if (_renderer != null)
            {
                GetProperties(_renderer.sharedMaterial);
            }
        }

        public void Refresh()
        {
            DoPropertyBlock();
        }

        public void DoPropertyBlock()
        {
            if (_hasFoundRenderer)
            {
                // Reading the current block first keeps values that other code set on this
                // renderer; the subclass then overwrites its own.
                _renderer.GetPropertyBlock(_materialPropertyBlock);
                SetProperties(_materialPropertyBlock);
                _renderer.SetPropertyBlock(_materialPropertyBlock);
            }
        }
    }
}
