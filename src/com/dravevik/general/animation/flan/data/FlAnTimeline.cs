/*
 * A reusable timeline whose frames the renderer reads at index currentFrame minus one.
 */
using System;

namespace com.dravevik.general.animation.flan.data
{
  [Serializable]
  public class FlAnTimeline
  {
    public int maxImages;
    public int framesNum;
    public FlAnFrame[] frames;
    public string[] frameLabelsNames;
    public int[] frameLabelsFrames;
  }
}
