namespace com.dravevik.general.animation.flan.nodes
{
  /// <summary>
  /// What a timeline does after its last frame: Loop goes back to frame 1, Reset goes back to
  /// frame 1 and stops, None stops on the last frame.
  /// </summary>
  public enum LoopingType
  {
    Loop,
    Reset,
    None
  }
}
