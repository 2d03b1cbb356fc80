/*
 * Serialized root data of one clip: path names, a timeline library indexed by libraryID, and the
 * root layer.
 */
using System;
using com.dravevik.general.maths;

namespace com.dravevik.general.animation.flan.data
{
  [Serializable]
  public class FlAnClip
  {
    public AffineTransform originalTransform;
    
    public int maxRef = -1;
    public int maxNonRef = -1;

    public string[] pathLibrary;
    public FlAnTimeline[] timelineLibrary;
    public FlAnLayer root;
  }
}
