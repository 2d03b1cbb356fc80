// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.EventSystems): UI graphics data, mesh effects, VertexHelper, CanvasGroup.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;
        public Vector4 uv1;

        public static UIVertex simpleVert = new UIVertex
        {
            normal = new Vector3(0, 0, -1), tangent = new Vector4(1, 0, 0, -1), color = new Color32(255, 255, 255, 255)
        };
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount => verts.Count;
        public void AddVert(UIVertex v) => verts.Add(v);
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = verts[i];
        public void SetUIVertex(UIVertex vertex, int i) => verts[i] = vertex;
        internal UIVertex[] Vertices => verts.ToArray();
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color _color = Color.white;
        bool dirty = true;

        /// <summary>
        /// Marks vertices dirty on every assignment, even when the colour is unchanged; Unity's
        /// Graphic does so only when the value changes.
        /// </summary>
        public virtual Color color { get => _color; set { _color = value; SetVerticesDirty(); } }
        public RectTransform rectTransform => transform as RectTransform;
        // Vertices of the last rebuild, after the mesh effects; the host reads them.
        public UIVertex[] LastVertices { get; private set; } = new UIVertex[0];

        public virtual void SetVerticesDirty() => dirty = true;

        protected override void OnEnable() { base.OnEnable(); SetVerticesDirty(); }

        // Rebuilds after the frame's updates when dirty: the rect's quad in the graphic's colour,
        // then ModifyMesh of each enabled mesh effect on the object.
        void LateUpdate()
        {
            if (!dirty) return;
            dirty = false;
            var vh = new VertexHelper();
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
            Color32 c = color;
            void Add(float x, float y, float u, float v)
            {
                var vert = UIVertex.simpleVert;
                vert.position = new Vector3(x, y, 0); vert.color = c; vert.uv0 = new Vector4(u, v, 0, 0);
                vh.AddVert(vert);
            }
            // The quad ignores any Image sprite and type; Unity's Image builds sliced, tiled or
            // filled geometry with the sprite's UVs.
            Add(r.xMin, r.yMin, 0, 0); Add(r.xMin, r.yMax, 0, 1); Add(r.xMax, r.yMax, 1, 1); Add(r.xMax, r.yMin, 1, 0);
            vh.AddTriangle(0, 1, 2); vh.AddTriangle(2, 3, 0);
            foreach (var e in GetComponents<BaseMeshEffect>())
                if (e.enabled) e.ModifyMesh(vh);
            LastVertices = vh.Vertices;
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        Sprite _sprite;
        public Sprite sprite { get => _sprite; set { _sprite = value; SetVerticesDirty(); } }
        public Type type { get; set; }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        Graphic _graphic;
        protected Graphic graphic => _graphic != null ? _graphic : (_graphic = GetComponent<Graphic>());

        protected override void OnEnable() { base.OnEnable(); if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { base.OnDisable(); if (graphic != null) graphic.SetVerticesDirty(); }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
