using System;
using UnityEngine;

namespace com.dravevik.general.animation.flan
{
  /// <summary>
  /// Inspector entry: tints the path.
  /// </summary>
  [Serializable]
  public class FlAnPathColor
  {
    public string path;
    public Color color = Color.white;
  }
}
