namespace com.dravevik.general.animation.flan.states
{
  /// <summary>
  /// A 1-based frame range of a state's timeline; firstFrame 0 means the section is missing.
  /// </summary>
  public struct FlAnStateSection
  {
    public int firstFrame;
    public int lastFrame;
  }
}
