/*
 * Runtime state shared by image and timeline nodes. The renderer writes transform on every
 * rebuild, reuses scratchMatrix as per-layer workspace, applies color only when bHasSetColor is
 * true, and skips drawing when isVisible is false.
 */
using com.dravevik.general.maths;
using UnityEngine;

namespace com.dravevik.general.animation.flan.nodes
{
  public class FlAnAbstractNode
  {
    public int libraryID;
    public int pathID;

    public AffineTransform scratchMatrix = new AffineTransform();
    public AffineTransform transform = new AffineTransform();
    public AffineTransform extraTransform;
    public bool hasExtraTransform;

    public Color color = Color.white;
    public bool bHasSetColor = false;

    public bool isVisible = true;
    public bool isActive = true;
  }
}
