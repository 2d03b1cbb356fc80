/*
 * One timeline frame; the renderer reads only the first layersNum layers.
 */
using System;

namespace com.dravevik.general.animation.flan.data
{
  [Serializable]
  public class FlAnFrame
  {
    public int layersNum;
    public FlAnLayer[] layers;
  }
}
