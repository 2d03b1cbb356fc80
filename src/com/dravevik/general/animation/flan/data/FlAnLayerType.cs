namespace com.dravevik.general.animation.flan.data
{
  /// <summary>
  /// Read from the binary as one byte: 0 draws a sprite, 1 plays a nested timeline.
  /// </summary>
  public enum FlAnLayerType : byte
  {
    IMAGE = 0,
    TIMELINE = 1
  }
}
