using System;

namespace com.dravevik.general.animation.flan
{
  /// <summary>
  /// Inspector entry: shows or hides the path.
  /// </summary>
  [Serializable]
  public class FlAnPathVisible
  {
    public string path;
    public bool visible = true;
  }
}
