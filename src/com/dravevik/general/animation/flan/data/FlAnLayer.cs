/*
 * Places an image or a nested timeline; libraryID indexes sprites or timelineLibrary depending on
 * type.
 */
using System;
using com.dravevik.general.maths;

namespace com.dravevik.general.animation.flan.data
{
  [Serializable]
  public class FlAnLayer
  {
    public int libraryID;
    public FlAnLayerType type;
    public int pathID;
    public bool referencable;
    public AffineTransform matrix;
    public float pivotX;
    public float pivotY;
    public float alpha;
  }
}
