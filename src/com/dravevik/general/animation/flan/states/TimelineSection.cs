namespace com.dravevik.general.animation.flan.states
{
  /// <summary>
  /// The section a state is playing; IN is the default value.
  /// </summary>
  public enum TimelineSection
  {
    IN,
    HOLD,
    OUT,
    FINISHED
  }
}
