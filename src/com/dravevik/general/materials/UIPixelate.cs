using UnityEngine;
using UnityEngine.UI;

namespace com.dravevik.general.materials 
{
    /// <summary>
    /// Writes a per-vertex vector into uv1 for a pixelation shader: x,y are the inset within one
    /// low-res pixel, z,w the image size in low-res pixels.
    /// </summary>
    [ExecuteInEditMode]
    public class UIPixelate : BaseMeshEffect
    {
        public int screenPixelatedWidth = 416;
        public int screenPixelatedHeight = 234;

        private Image _image;
        private Camera _camera;
        private int _screenPixelWidth;
        private int _screenPixelHeight;
        private float _screenToPixelatedWidth;
        private float _screenToPixelatedHeight;
        private float _sliceScaleX;
        private float _sliceScaleY;
        private Vector3[] _corners = new Vector3[4];
        private UIVertex _uiVert;

        protected override void Awake()
        {
            base.Awake();

            graphic.SetVerticesDirty();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            graphic.SetVerticesDirty();
        }

        /// <summary>
        /// Rebuilds the mesh when the transform moved, no camera is cached yet, or the camera's
        /// pixel size changed since the last build.
        /// </summary>
        private void Update()
        {
            bool isDirty = transform.hasChanged;

            if (!isDirty)
            {
                if(_camera == null)
                {
                    isDirty = true;
                }
                else
                {
                    if(_camera.pixelWidth != _screenPixelWidth || _camera.pixelHeight != _screenPixelHeight)
                    {
                        isDirty = true;
                    }
                }
            }

            if (isDirty)
            {
                graphic.SetVerticesDirty();
                transform.hasChanged = false;
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (_camera == null)
            {
                _camera = Camera.main;
            }

            if (_image == null)
            {
                _image = GetComponent<Image>();
            }

            if (_image == null || _camera == null)
            {
                return;
            }

            _screenPixelWidth = _camera.pixelWidth;
            _screenPixelHeight = _camera.pixelHeight;

            // Ratio from real screen pixels to the pixelated grid, e.g. 416 / 1920 is about
            // 0.2167.
            _screenToPixelatedWidth = screenPixelatedWidth / (float)_screenPixelWidth;
            _screenToPixelatedHeight = screenPixelatedHeight / (float)_screenPixelHeight;

            // Computed once a sprite is set and cached, so swapping the sprite later keeps the old
            // slice scale. With a 32 px wide sprite at 100 pixels per unit this gives 32.
            if ((_sliceScaleX == 0 || _sliceScaleY == 0) && _image.sprite != null)
            {
                _sliceScaleX = _image.sprite.rect.width * 100 / _image.sprite.pixelsPerUnit;
                _sliceScaleY = _image.sprite.rect.height * 100 / _image.sprite.pixelsPerUnit;
            }

            RectTransform rt = _image.rectTransform;
            Vector2 size = rt.sizeDelta;
            Vector3 scale = rt.lossyScale;

            // size and scale are in world space -> convert to pixel amount
            float w = size.x * scale.x;
            float h = size.y * scale.y;

            // Sliced images stretch their border, so width is measured against the sprite's own
            // size rather than the rect size. Without a sprite the image is a plain quad.
            if(_image.type == Image.Type.Sliced && _image.sprite != null)
            {
                w /= size.x / _sliceScaleX;
                h /= size.y / _sliceScaleY;
            }

            w = w * _screenToPixelatedWidth;
            h = h * _screenToPixelatedHeight;

            // find corners in world space -> pixelate
            _image.rectTransform.GetWorldCorners(_corners);
            
            var minVertex = _corners[0];

            // Snaps the bottom-left corner down to the nearest low-res pixel, e.g. x 100 at ratio
            // 0.2167 gives 21.67, floored to 21, back to about 96.9.
            float blX = minVertex.x * _screenToPixelatedWidth;
            blX = Mathf.Floor(blX);
            blX = blX / _screenToPixelatedWidth;
            float blY = minVertex.y * _screenToPixelatedHeight;
            blY = Mathf.Floor(blY);
            blY = blY / _screenToPixelatedHeight;

            // then subtract from original to give an inset local UV
            float x = (minVertex.x - blX) * _screenToPixelatedWidth;
            float y = (minVertex.y - blY) * _screenToPixelatedHeight;

            Vector4 outputVec = new Vector4(x, y, w, h);

            int vertCount = vh.currentVertCount;
            for (int i = 0; i < vertCount; i++)
            {
                vh.PopulateUIVertex(ref _uiVert, i);

                _uiVert.uv1 = outputVec;

                vh.SetUIVertex(_uiVert, i);
            }
        }
    }
}
