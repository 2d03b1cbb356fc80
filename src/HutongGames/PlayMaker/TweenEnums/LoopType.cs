/*
 * Loop modes for a tween: none, restart, or back and forth.
 */
namespace HutongGames.PlayMaker.TweenEnums
{
  public enum LoopType
  {
    None = 0,
    Loop = 1,
    PingPong = 2
  }
}
