/*
 * Draws a FlAn clip as one Unity mesh of textured quads. CreateMesh waits until FlAnCache holds
 * both the clip and its sprites, then precomputes per-sprite extents and UVs, builds fixed
 * triangles and creates a FlAnController. Each unpaused Update advances the controller and calls
 * Render. When the display list is dirty, Render walks the timeline tree recursively, and each
 * image writes four vertices, UVs and colors at a shared running index. An optional boil effect
 * jitters every vertex by offsets taken from a random pool whose start index rotates at its own
 * frame rate.
 */
using System;
using System.Collections.Generic;
using com.dravevik.general.animation.flan.data;
using com.dravevik.general.animation.flan.nodes;
using com.dravevik.general.maths;
using UnityEngine;

namespace com.dravevik.general.animation.flan
{
  public class FlAnRenderer : MonoBehaviour
  {
    public delegate void FlAnRendererRenderEvent();
    
    /// <summary>
    /// Raised at the start of every Render, before the dirty check, so subscribers can change
    /// controller state that the same rebuild picks up.
    /// </summary>
    public event FlAnRendererRenderEvent PreRender;
    public event FlAnRendererRenderEvent PostRender;

    /// <summary>
    /// Setter only; it writes to _meshRenderer, which is assigned only inside CreateMesh, so it
    /// must not be used before the mesh exists.
    /// </summary>
    public string SortingLayerName
    {
      set { _meshRenderer.sortingLayerName = value; }
    }

    public int SortingOrder
    {
      set { _meshRenderer.sortingOrder = value; }
    }

    /// <summary>
    /// Uses Renderer.material, which gives this renderer its own material instance.
    /// </summary>
    public Color Color { set { _meshRenderer.material.color = value; }}

    /// <summary>
    /// Key looked up in FlAnCache; when null or empty, CreateMesh returns at once and nothing is
    /// drawn.
    /// </summary>
    public string flAnLocation;
    /// <summary>
    /// When true and the clip is not cached, CreateMesh requests it once and then clears the flag.
    /// </summary>
    public bool loadTest = false;

    /// <summary>
    /// Null means the mesh is not built yet; Awake and Update call CreateMesh only while it is
    /// null.
    /// </summary>
    public FlAnController controller;
    
    private FlAnClip _flAnClip;

    private int _rootLibraryId;
    private int _rootPathId;
    /// <summary>
    /// Sizes every per-vertex array: four vertices and six triangle indices per image.
    /// </summary>
    private int _rootMaxImages;

    /// <summary>
    /// Indexed by the image library id passed to RenderImage.
    /// </summary>
    private Sprite[] _sprites;
    private SpriteRect[] _spriteRects;
    private List<Vector2[]> _spriteUVs;
    
    private MeshRenderer _meshRenderer;
    private MeshFilter _meshFilter;
    private Mesh _mesh;
    
    /// <summary>
    /// Allocated once in CreateMesh and rewritten in place on each dirty Render.
    /// </summary>
    private Vector3[] _verts;
    private Vector2[] _uv;
    private int[] _triangles;
    private Color[] _colors;
    
    /// <summary>
    /// Applied at the root, so one sprite pixel becomes 0.02 units, which is 50 pixels per unit.
    /// </summary>
    private AffineTransform _scaleShrink;
    
    /// <summary>
    /// One random offset per vertex slot; _startBoilId shifts which offset each vertex takes on
    /// every boil frame.
    /// </summary>
    private Vector2[] _boils;
    private int _boilsNum;
    private int _startBoilId;
    
    /// <summary>
    /// Starts above any usual frame time, so the first boiling Update advances the offsets at once.
    /// </summary>
    private float _boilFrameCounter = 10;
    private float _boilFrameRate = 12;
    private float _boilFrameTime = 1 / 12f;
    
    private float _boilSize;
    private bool _isBoiling;

    public float BoilFrameRate
    {
      get { return _boilFrameRate; }
      // For example, 24 gives a frame time of about 0.0417 s. A rate of 0 gives an infinite float
      // time, so the offsets never advance.
      set
      {
        _boilFrameRate = value;
        _boilFrameTime = 1 / _boilFrameRate;
      }
    }

    public float BoilSize
    {
      get { return _boilSize; }
      // A positive size turns boiling on, and zero or less turns it off. The pool is refilled in
      // the range from minus size to plus size, but before CreateMesh _boilsNum is 0, so nothing
      // is filled yet.
      set
      {
        _boilSize = value; 
        _isBoiling = _boilSize > 0;
        RandomiseBoils();
      }
    }

    public Bounds Bounds
    {
      get { return _meshRenderer.bounds; }
    }

    /// <summary>
    /// Only toggles the renderer; Update keeps advancing the controller and rebuilding the mesh.
    /// </summary>
    public bool BIsVisible { set { _meshRenderer.enabled = value; } }
    /// <summary>
    /// When true, Update returns at once, so boil, playback and rendering all freeze.
    /// </summary>
    public bool bIsPaused { get; set; }

    /// <summary>
    /// Quad extents in sprite pixels measured from the sprite pivot, with y pointing down.
    /// </summary>
    private struct SpriteRect
    {
      public float xMin;
      public float xMax;
      public float yMin;
      public float yMax;
    }

    /// <summary>
    /// Tries to build at once; if the cache is not ready yet, Update keeps retrying.
    /// </summary>
    void Awake()
    {
      if (controller == null)
        CreateMesh();
    }

    public void Update()
    {
      if (bIsPaused)
        return;
      
      if (_isBoiling)
      {
        // The counter is reset to 0 rather than reduced, so leftover time is dropped. For example,
        // at 12 fps with a 0.05 s frame step, the second frame reaches 0.10, which is at least
        // 0.0833, so the index advances and the counter returns to 0.
        _boilFrameCounter += Time.deltaTime;

        if (_boilFrameCounter >= _boilFrameTime)
        {
          _boilFrameCounter = 0;

          _startBoilId++;
          if (_startBoilId >= _boilsNum)
            _startBoilId = 0;
        }
      }

      // Keeps retrying until the clip and sprites are cached, which is when CreateMesh assigns a controller.
      if (controller == null)
        CreateMesh();
      else
      {
        controller.Update();
        Render();
      }
    }

    /// <summary>
    /// Returns without side effects until the clip and sprites are cached. It then fills the sprite
    /// data, creates the controller and mesh, and does a first Render with identity rotation.
    /// </summary>
    public void CreateMesh()
    {
      if (string.IsNullOrEmpty(flAnLocation))
        return;
      
      _flAnClip = FlAnCache.GetCachedFlAnClip(flAnLocation);
      if (loadTest && null == _flAnClip)
      {
        FlAnCache.AddToCache(flAnLocation);
        loadTest = false;
      }
      
      // The cache holds the clip a frame before its sprites, so both are waited for.
      if (null == _flAnClip || null == FlAnCache.GetCachedFlAnSprites(flAnLocation))
        return;

      // store rotation and reset to identity while we're rendering
      var rotation = transform.rotation;
      transform.rotation = Quaternion.identity;
      
      _sprites = FlAnCache.GetCachedFlAnSprites(flAnLocation);
      _spriteRects = new SpriteRect[_sprites.Length];
      _spriteUVs = new List<Vector2[]>();

      _scaleShrink = AffineTransform.Scale(0.02f, 0.02f);

      for (int i = 0, l = _sprites.Length; i < l; i++)
      {
        var sprite = _sprites[i];
        var textureRect = sprite.textureRect;
        var spritePivot = sprite.pivot;

        // Converts Unity's pivot, measured from the bottom-left in pixels, into a top-down offset.
        // For example, with height 100 and pivot (30, 20), y becomes 80, and after negation the
        // pivot is (-30, -80), so the rect spans x from -30 to 70 and y from -80 to 20.
        spritePivot.y = textureRect.height - spritePivot.y;
        spritePivot.x = -spritePivot.x;
        spritePivot.y = -spritePivot.y;

        _spriteRects[i].xMin = spritePivot.x;
        _spriteRects[i].yMin = spritePivot.y;
        _spriteRects[i].xMax = spritePivot.x + textureRect.width;
        _spriteRects[i].yMax = spritePivot.y + textureRect.height;
        
        var uvs = new Vector2[4];
        // Normalises the rect to 0..1 texture space; for example, x = 256 in a 1024-wide texture
        // becomes 0.25.
        textureRect.x /= sprite.texture.width;
        textureRect.y /= sprite.texture.height;
        textureRect.width /= sprite.texture.width;
        textureRect.height /= sprite.texture.height;
        // The first two UVs use the texture's top edge, to pair with the first two vertices in
        // RenderImage, which use the rect's yMin in the top-down space built above.
        uvs[0].x = textureRect.xMin;
        uvs[0].y = textureRect.yMax;
        uvs[1].x = textureRect.xMax;
        uvs[1].y = textureRect.yMax;
        uvs[2].x = textureRect.xMax;
        uvs[2].y = textureRect.yMin;
        uvs[3].x = textureRect.xMin;
        uvs[3].y = textureRect.yMin;
        _spriteUVs.Add(uvs);
      }
      
      controller = new FlAnController(_flAnClip);
      // The root ids and maximum image count are read only after this first controller update.
      controller.Update();

      _rootLibraryId = controller.rootLibraryID;
      _rootPathId = controller.rootPathID;
      _rootMaxImages = controller.rootMaxImages;
      
      // One boil offset for each vertex slot.
      _boilsNum = _rootMaxImages * 4;
      _boils = new Vector2[_boilsNum];

      RandomiseBoils();

      // Reuses existing renderer and filter components, and adds them only when absent.
      _meshRenderer = GetComponent<MeshRenderer>();
      if (_meshRenderer == null)
        _meshRenderer = gameObject.AddComponent<MeshRenderer>();      
      _meshFilter = GetComponent<MeshFilter>();
      if (_meshFilter == null)
        _meshFilter = gameObject.AddComponent<MeshFilter>();
      
      _mesh = new Mesh();
      // For example, 3 images give 12 vertices and 18 triangle indices.
      _verts = new Vector3[_rootMaxImages * 4];
      _uv = new Vector2[_rootMaxImages * 4];
      _triangles = new int[_rootMaxImages * 6];
      _colors = new Color[_rootMaxImages * 4];
      // Each quad is two triangles, (v0, v1, v2) and (v2, v3, v0); for image 1 this gives 4, 5, 6,
      // 6, 7, 4. The triangles never change afterwards, and only the vertex contents are
      // rewritten.
      for (int i = 0; i < _rootMaxImages; i++)
      {
        var quadTriangleId = i * 6;
        var quadVertsId = i * 4;
        _triangles[quadTriangleId + 0] = quadVertsId;
        _triangles[quadTriangleId + 1] = quadVertsId + 1;
        _triangles[quadTriangleId + 2] = quadVertsId + 2;
        _triangles[quadTriangleId + 3] = quadVertsId + 2;
        _triangles[quadTriangleId + 4] = quadVertsId + 3;
        _triangles[quadTriangleId + 5] = quadVertsId;
      }

      _mesh.vertices = _verts;
      _mesh.uv = _uv;
      _mesh.triangles = _triangles;
      _mesh.colors = _colors;
      _mesh.RecalculateNormals();
      _meshFilter.mesh = _mesh;

      _meshRenderer.sharedMaterial = new Material(Shader.Find("SFB/FlAnMesh"));
      _meshRenderer.sortingLayerName = "Default";
      // Only the first sprite's texture is bound, so the UVs of other sprites are right only if
      // those sprites sit in the same texture.
      _meshRenderer.sharedMaterial.mainTexture = _sprites[0].texture;
      
      Render();

      transform.rotation = rotation;
    }

    /// <summary>
    /// Gives each pool slot a random x and y offset within plus or minus _boilSize.
    /// </summary>
    private void RandomiseBoils()
    {
      for (int i = 0; i < _boilsNum; i++)
      {
        _boils[i] = new Vector2(UnityEngine.Random.Range(-_boilSize, _boilSize), UnityEngine.Random.Range(-_boilSize, _boilSize));
      }
    }

    /// <summary>
    /// Rebuilds the vertex data only when the controller reports a dirty display list; the two
    /// events fire either way.
    /// </summary>
    public void Render()
    {
      if (null != PreRender)
        PreRender();
      
      if (controller != null && controller.isDisplayListDirty && controller != null)
      {
        // Restarts the running vertex index at slot 0 so the walk fills the buffers from the
        // front.
        _currentQuadId = 0;
        // The root starts with the pixel scale, white tint and a referenceable path.
        RenderTimeline(_rootLibraryId, _rootPathId, _scaleShrink, Color.white, true);

        // Zeroes the UVs and positions past the last written vertex, so leftover quads collapse to
        // the origin. For example, with 5 images (20 slots) and 3 drawn, slots 12 to 19 are
        // cleared.
        var quadsToRender = _rootMaxImages * 4;
        if (_currentQuadId < quadsToRender)
        {
          var diff = quadsToRender - _currentQuadId;
          Array.Clear(_uv, _currentQuadId, diff);
          Array.Clear(_verts, _currentQuadId, diff);
        }
        
        _mesh.uv = _uv;
        _mesh.vertices = _verts;
        _mesh.colors = _colors;
        _mesh.RecalculateBounds();
      }
      
      if (null != PostRender)
        PostRender();
    }

    /// <summary>
    /// Next free vertex slot; it advances by four per drawn image.
    /// </summary>
    private int _currentQuadId;

    /// <summary>
    /// Records the incoming transform on the node, then draws each layer of the current frame,
    /// recursing into nested timelines with the accumulated matrix and tint.
    /// </summary>
    private void RenderTimeline(int timelineId, int pathId, AffineTransform affineTransform, Color color, bool referenceable)
    {
      var timelineNode = controller.GetTimelineNode(pathId, referenceable);
      if (timelineNode.bHasSetColor)
        color *= timelineNode.color;

      // The transform is stored before the visibility check, so hidden nodes still record their
      // current placement.
      timelineNode.transform.CopyFrom(affineTransform);
      timelineNode.transform.FlipY();
      
      if (!timelineNode.isVisible) 
        return;
      
      // currentFrame is 1-based, while the frames array is 0-based.
      var frame = _flAnClip.timelineLibrary[timelineId].frames[timelineNode.currentFrame - 1];
      if (null == frame)
        return;
      
      for (int i = 0, l = frame.layersNum; i < l; i++)
      {
        var layer = frame.layers[i];
        // The scratch matrix is reset from the layer on every iteration, so changes a child call
        // makes to it, such as the in-place FlipY in RenderImage, do not carry over to the next
        // layer; the Color struct is passed by value for the same reason.
        timelineNode.scratchMatrix.CopyFrom(layer.matrix);
        timelineNode.scratchMatrix.MultiplyBy(affineTransform);
        if (timelineNode.hasExtraTransform)
          timelineNode.scratchMatrix.MultiplyBy(timelineNode.extraTransform);
        
        if (layer.type == FlAnLayerType.IMAGE)
          RenderImage(layer.libraryID, layer.pathID, timelineNode.scratchMatrix, color, layer.referencable, layer.pivotX, layer.pivotY);
        else
          RenderTimeline(layer.libraryID, layer.pathID, timelineNode.scratchMatrix, color, layer.referencable);
      }
    }

    /// <summary>
    /// Draws one image as four vertices at _currentQuadId. It modifies the passed matrix in place,
    /// and draws a null image node as visible with no tint or extra transform.
    /// </summary>
    private void RenderImage(int imageId, int pathId, AffineTransform affineTransform, Color color, bool referenceable, float pivotX, float pivotY)
    {
      var imageNode = controller.GetImageNode(pathId, referenceable);

      var isVisible = true;
      if (null != imageNode)
      {
        imageNode.transform.CopyFrom(affineTransform);
        if (imageNode.bHasSetColor)
          color *= imageNode.color;
        
        isVisible = imageNode.isVisible;
        // Applied whenever it is set, without checking hasExtraTransform.
        if (isVisible && imageNode.extraTransform != null)
          affineTransform.MultiplyBy(imageNode.extraTransform);

      }

      if (!isVisible)
        return;
      
      affineTransform.FlipY();
      
      var spriteRect = _spriteRects[imageId];

      // Shifts the sprite extents by the layer's own pivot.
      var xMin = spriteRect.xMin - pivotX;
      var xMax = spriteRect.xMax - pivotX;
      var yMin = spriteRect.yMin - pivotY;
      var yMax = spriteRect.yMax - pivotY;

      // The four UVs go into the same slots as the four vertices written below.
      Array.Copy(_spriteUVs[imageId], 0, _uv, _currentQuadId, 4);
      
      if (_isBoiling)
      {
        // Picks a pool entry starting at the rotated offset and wraps once. For example, with 8
        // entries, start 6 and vertex slot 4, bid is 10 minus 8, which is 2, so the quad uses
        // entries 2, 3, 4 and 5.
        var bid = _startBoilId + _currentQuadId;
        if (bid >= _boilsNum)
          bid -= _boilsNum;
        
        _colors[_currentQuadId] = color;
        var rand = _boils[bid++];
        if (bid >= _boilsNum)
          bid -= _boilsNum;
        affineTransform.SetToTransform(ref _verts[_currentQuadId++], xMin + rand.x, yMin + rand.y);

        _colors[_currentQuadId] = color;
        rand = _boils[bid++];
        if (bid >= _boilsNum)
          bid -= _boilsNum;
        affineTransform.SetToTransform(ref _verts[_currentQuadId++], xMax + rand.x, yMin + rand.y);
        
        _colors[_currentQuadId] = color;
        rand = _boils[bid++];
        if (bid >= _boilsNum)
          bid -= _boilsNum;
        affineTransform.SetToTransform(ref _verts[_currentQuadId++], xMax + rand.x, yMax + rand.y);
        
        _colors[_currentQuadId] = color;
        rand = _boils[bid];
        affineTransform.SetToTransform(ref _verts[_currentQuadId++], xMin + rand.x, yMax + rand.y);
      } 
      else
      {
        // The same four corners in the same order, without jitter.
        _colors[_currentQuadId] = color;
        affineTransform.SetToTransform(ref _verts[_currentQuadId++], xMin, yMin);

        _colors[_currentQuadId] = color;
        affineTransform.SetToTransform(ref _verts[_currentQuadId++], xMax, yMin);
        
        _colors[_currentQuadId] = color;
        affineTransform.SetToTransform(ref _verts[_currentQuadId++], xMax, yMax);
        
        _colors[_currentQuadId] = color;
        affineTransform.SetToTransform(ref _verts[_currentQuadId++], xMin, yMax);
      }
    }
  }
}
