// Stand-in for the Unity engine (UnityEngine): rendering data (meshes, renderers, materials, textures, sprites, cameras, gizmos); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        Color[] _colors = new Color[0];
        int[] _triangles = new int[0];

        // Arrays are copied in and out, as the engine does.
        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])_colors.Clone(); set => _colors = (Color[])value.Clone(); }
        // Assigning triangles recalculates the bounds.
        public int[] triangles { get => (int[])_triangles.Clone(); set { _triangles = (int[])value.Clone(); RecalculateBounds(); } }
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices) { min = BoxMath.Min(min, v); max = BoxMath.Max(max, v); }
            bounds = BoxMath.MinMax(min, max);
        }

        // Each vertex gets the normalised sum of the face normals of its triangles.
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                Vector3 u = _vertices[b] - _vertices[a], w = _vertices[c] - _vertices[a];
                var f = new Vector3(u.y * w.z - u.z * w.y, u.z * w.x - u.x * w.z, u.x * w.y - u.y * w.x);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++)
            {
                float m = MathF.Sqrt(n[i].x * n[i].x + n[i].y * n[i].y + n[i].z * n[i].z);
                n[i] = m > 0 ? n[i] / m : Vector3.zero;
            }
            _normals = n;
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Reading mesh hands back the shared mesh itself here, so changes reach every user of it;
        /// Unity's MeshFilter.mesh makes and assigns an instance copy on first read.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        Material[] _materials = new Material[0];
        [NonSerialized] Material _instance;
        readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set => _materials = (Material[])value.Clone(); }
        // Setting it replaces the whole set with this one material.
        public Material sharedMaterial { get => _materials.Length > 0 ? _materials[0] : null; set => _materials = new[] { value }; }

        // First read makes a copy of the shared material that only this renderer uses.
        public Material material
        {
            get
            {
                var shared = sharedMaterial;
                if (shared == null) return null;
                if (!ReferenceEquals(shared, _instance))
                {
                    _instance = new Material(shared) { name = shared.name + " (Instance)" };
                    _materials[0] = _instance;
                }
                return _instance;
            }
            set => sharedMaterial = value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => _block.CopyFrom(properties);
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(_block);

        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);

        // World-space box around the eight transformed corners of the local bounds.
        public Bounds bounds
        {
            get
            {
                Bounds b = LocalBounds();
                Vector3 lo = b.min, hi = b.max, min = default, max = default;
                for (int i = 0; i < 8; i++)
                {
                    var p = transform.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z));
                    min = i == 0 ? p : BoxMath.Min(min, p);
                    max = i == 0 ? p : BoxMath.Max(max, p);
                }
                return BoxMath.MinMax(min, max);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            var f = GetComponent<MeshFilter>();
            return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : base.LocalBounds();
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite _sprite;
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; }
        // Assigning a sprite sets size to the sprite's size in units.
        public Sprite sprite
        {
            get => _sprite;
            set { _sprite = value; if (value != null) size = (Vector2)value.bounds.size; }
        }
        internal override Bounds LocalBounds() => _sprite != null ? _sprite.bounds : base.LocalBounds();
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        // Any name is found; the same name gives the same shader while it lives.
        public static Shader Find(string name)
        {
            // Unity's Shader.Find returns null for a name it cannot find; this stub makes a shader
            // for any name.
            if (!found.TryGetValue(name, out var s) || s == null) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        int queue = -1;

        public Shader shader { get; set; }
        // -1 means the shader's queue (geometry, 2000).
        public int renderQueue { get => queue >= 0 ? queue : 2000; set => queue = value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public Material(Shader shader) { this.shader = shader; props["_Color"] = Color.white; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; queue = source.queue;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
        }

        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : Color.clear;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? v as Texture : null;
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        internal void CopyFrom(MaterialPropertyBlock o) { props.Clear(); foreach (var kv in o.props) props[kv.Key] = kv.Value; }
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : Color.clear;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum SpriteMeshType { FullRect, Tight }

    // Pixels are kept row by row from the bottom-left, starting transparent.
    public abstract class Texture : Object
    {
        Color[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }
        protected Texture(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }

        /// <summary>
        /// Out-of-range coordinates always clamp to the edge here; Unity clamps or repeats them by
        /// the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) =>
            pixels.Length == 0 ? Color.clear : pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }
    }

    public sealed class Texture2D : Texture
    {
        public int updateCount { get; private set; }
        public Texture2D(int width, int height) : base(width, height) { }
        /// <summary>
        /// The format and mip chain are ignored, so pixels keep full float precision whatever
        /// format is asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height) { }

        // Copies pixels of the active render texture (none: nothing) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            // With no active render texture this returns without copying; Unity reads from the
            // screen in that case.
            if (src == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx >= 0 && sy >= 0 && sx < src.width && sy < src.height) SetPixel(destX + x, destY + y, src.GetPixel(sx, sy));
                }
        }

        // Uploading only counts here.
        public void Apply() => updateCount++;
    }

    // The host writes its pixels with SetPixel, standing in for what a camera would render.
    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }

        // Units; the pivot (in pixels) sits at the origin.
        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        // pivot is given normalised (0..1 of rect) and kept in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0,
            SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default, bool generateFallbackPhysicsShape = false) =>
            new Sprite
            {
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, border = border,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
    }

    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        // First enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in FindObjectsByType<Camera>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
                {
                    if (!c.enabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                // Falls back to the first enabled camera of any tag; Unity's Camera.main gives
                // null when no enabled camera is tagged MainCamera.
                return first;
            }
        }

        // Screen pixels (origin bottom-left) plus z = distance in front of the camera, to world space.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = position.x / pixelWidth * 2f - 1f, ny = position.y / pixelHeight * 2f - 1f;
            float aspect = pixelWidth / (float)pixelHeight;
            float half = orthographic ? orthographicSize : MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * position.z;
            return transform.position + transform.rotation * new Vector3(nx * half * aspect, ny * half, position.z);
        }
    }

    public static class Gizmos
    {
        // Every line drawn, in order; the host reads or clears it.
        public static readonly List<(Vector3 from, Vector3 to)> Lines = new List<(Vector3 from, Vector3 to)>();
        public static void DrawLine(Vector3 from, Vector3 to) => Lines.Add((from, to));
    }

    public static class StaticBatchingUtility
    {
        // Roots combined, in order; the host reads or clears it.
        public static readonly List<GameObject> Combined = new List<GameObject>();
        /// <summary>
        /// Only records the root; no meshes are combined, unlike Unity.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot) => Combined.Add(staticBatchRoot);
    }

    static class BoxMath
    {
        internal static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
        internal static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z));
        internal static Bounds MinMax(Vector3 min, Vector3 max) => new Bounds((min + max) / 2f, max - min);
    }
}
