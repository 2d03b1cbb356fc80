using System;
using com.dravevik.general.animation.flan.nodes;

namespace com.dravevik.general.animation.flan
{
  /// <summary>
  /// Inspector entry: what the timeline at the path does after its last frame.
  /// </summary>
  [Serializable]
  public class FlAnPathLooping
  {
    public string path;
    public LoopingType looping;
  }
}
