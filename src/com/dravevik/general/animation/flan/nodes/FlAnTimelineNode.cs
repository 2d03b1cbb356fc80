/*
 * Timeline node that adds playback state; currentFrame is 1-based and starts at 1 of 1 total
 * frames.
 */
namespace com.dravevik.general.animation.flan.nodes
{
  public class FlAnTimelineNode : FlAnAbstractNode
  {
    public float frameAccumulator = 0;
    public float frameLength = -1;

    public bool isPlaying = true;
    public int currentFrame = 1;
    public int totalFrames = 1;

    public LoopingType loopingType;

    public FlAnTimelineNode next;
    public FlAnTimelineNode prev;
  }
}
