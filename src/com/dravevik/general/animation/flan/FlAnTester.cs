/*
 * Test driver for FlAnRenderer. Start loads two fixed clips into FlAnCache one after another,
 * using promises where AddToCache returns one, and then calls Setup. Setup builds the mesh and
 * subscribes to PreRender. On every render, PreRender pushes the inspector values into the
 * renderer and its controller: sorting, frame rate, boil settings, and per-path frame, visibility,
 * color and looping.
 */
using com.dravevik.general.promises;
using UnityEngine;

namespace com.dravevik.general.animation.flan
{

  /// <summary>
  /// Makes sure the GetComponent call in Setup finds a renderer.
  /// </summary>
  [RequireComponent(typeof(FlAnRenderer))]
  public class FlAnTester : MonoBehaviour
  {
    /// <summary>
    /// Overwritten in Setup by GetComponent, whatever the inspector held.
    /// </summary>
    public FlAnRenderer _flAnRenderer;
    /// <summary>
    /// A layer mask is reused to choose a sorting layer through log2. With several bits set, for
    /// example 12, log2 is about 3.58, which truncates to 3, so the highest bit wins.
    /// </summary>
    public LayerMask sortingLayer = 1;
    public int sortingOrder;
    public float frameRate = 30;
    public float boilSize = 0;
    public float boilFrameRate = 12f;
    /// <summary>
    /// A null array leaves that category of controller settings untouched.
    /// </summary>
    public FlAnPathFrame[] pathFrames;
    public FlAnPathVisible[] pathVisibles;
    public FlAnPathColor[] pathColors;
    public FlAnPathLooping[] pathLoopings;

    /// <summary>
    /// A null result from AddToCache is treated as nothing to wait for, so Setup runs at once.
    /// </summary>
    private void Start()
    {
      var firstPromise = FlAnCache.AddToCache("FlAn/PlayerFaceAnim0");

      if (null != firstPromise)
      {
        // The second load starts only inside the first promise's continuation, and Setup is
        // chained onto the result.
        firstPromise.Then((o) => FlAnCache.AddToCache("FlAn/PlayerFaceAnim1")).ThenDo((o) => Setup());
      } else
      {
        var secondPromise = FlAnCache.AddToCache("FlAn/PlayerFaceAnim1");
        if (null != secondPromise)
        {
          secondPromise.ThenDo((o) => Setup());
        } else
        {
          Setup();
        }
      }
    }

    /// <summary>
    /// Reads controller right after CreateMesh, so it relies on the renderer's clip and sprites
    /// already being cached.
    /// </summary>
    private void Setup()
    {
      _flAnRenderer = GetComponent<FlAnRenderer>();
      // Subscribing before CreateMesh means the first Render inside CreateMesh already applies
      // these settings, since controller is assigned before that Render.
      _flAnRenderer.PreRender += PreRender;
      _flAnRenderer.CreateMesh();
      _flAnRenderer.SortingOrder = sortingOrder;
      // The LayerMask value is a bit mask, so it is turned into its layer index first; the default
      // value of 1 resolves to layer 0.
      _flAnRenderer.SortingLayerName = LayerMask.LayerToName((int)Mathf.Log(sortingLayer, 2));
      _flAnRenderer.controller.frameRate = frameRate;
      _flAnRenderer.BoilSize = boilSize;
      _flAnRenderer.BoilFrameRate = boilFrameRate;
    }

    /// <summary>
    /// Runs at the start of every Render, so the inspector values are reapplied each frame.
    /// </summary>
    void PreRender()
    {
      _flAnRenderer.SortingOrder = sortingOrder;
      _flAnRenderer.SortingLayerName = LayerMask.LayerToName((int)Mathf.Log(sortingLayer, 2));

      if (_flAnRenderer != null && _flAnRenderer.controller != null)
      {
        if (_flAnRenderer.controller.frameRate != frameRate)
          _flAnRenderer.controller.frameRate = frameRate;

        // Compared first because the BoilSize setter refills the whole offset pool each time it is
        // set.
        if (_flAnRenderer.BoilSize != boilSize)
          _flAnRenderer.BoilSize = boilSize;

        if (_flAnRenderer.BoilFrameRate != boilFrameRate)
          _flAnRenderer.BoilFrameRate = boilFrameRate;

        if (pathFrames != null)
        {
          for (int i = 0; i < pathFrames.Length; i++)
          {
            FlAnPathFrame pathFrame = pathFrames[i];
            if (_flAnRenderer.controller.HasPath(pathFrame.path))
            {
              // Clamps the frame to the range from 1 to the path's total; for example, with 20
              // frames, 0 becomes 1 and 25 becomes 20.
              if (pathFrame.frame < 1)
                pathFrame.frame = 1;

              if (pathFrame.frame > _flAnRenderer.controller.GetTotalFrames(pathFrame.path))
                pathFrame.frame = _flAnRenderer.controller.GetTotalFrames(pathFrame.path);

              // A non-empty label takes precedence over the clamped frame number.
              if (pathFrame.frameLabel == "" || pathFrame.frameLabel == null)
              {
                if (pathFrame.play)
                  _flAnRenderer.controller.GotoAndPlay(pathFrame.frame, pathFrame.path, true);
                else
                  _flAnRenderer.controller.GotoAndStop(pathFrame.frame, pathFrame.path, true);
              }
              else
              {
                if (pathFrame.play)
                  _flAnRenderer.controller.GotoAndPlay(pathFrame.frameLabel, pathFrame.path, true);
                else
                  _flAnRenderer.controller.GotoAndStop(pathFrame.frameLabel, pathFrame.path, true);
              }
            }
          }
        }

        if (pathVisibles != null)
        {
          // Visibility goes back to the AllVisible baseline before the list is applied, so each
          // entry is reapplied on top of that baseline every frame.
          _flAnRenderer.controller.AllVisible();
          for (int i = 0; i < pathVisibles.Length; i++)
          {
            FlAnPathVisible pathVisible = pathVisibles[i];
            _flAnRenderer.controller.SetVisible(pathVisible.visible, pathVisible.path);
          }
        }

        if (pathColors != null)
        {
          // Colors are cleared first, so the array is reapplied from scratch every frame.
          _flAnRenderer.controller.ClearColors();
          for (int i = 0; i < pathColors.Length; i++)
          {
            FlAnPathColor pathColor = pathColors[i];
            _flAnRenderer.controller.SetColor(pathColor.color, pathColor.path);
          }
        }

        if (pathLoopings != null)
        {
          // Looping is reset for all paths before the entries are applied.
          _flAnRenderer.controller.AllLooping();
          for (int i = 0; i < pathLoopings.Length; i++)
          {
            FlAnPathLooping pathLooping = pathLoopings[i];
            _flAnRenderer.controller.SetLoopingType(pathLooping.looping, pathLooping.path);
          }
        }
      }
    }
  }
}
