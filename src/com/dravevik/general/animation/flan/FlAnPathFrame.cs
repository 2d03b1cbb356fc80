using System;

namespace com.dravevik.general.animation.flan
{
  /// <summary>
  /// Inspector entry: the frame or label to show at a path, playing or stopped. A label, when set,
  /// wins over the frame.
  /// </summary>
  [Serializable]
  public class FlAnPathFrame
  {
    public string path;
    public int frame = 1;
    public string frameLabel;
    public bool play;
  }
}
