/*
 * Option enums for PlayMaker actions: the easing source, the target kind, and how a tween is
 * identified.
 */
namespace Doozy.PlayMaker.Actions
{
  public enum SelectedEase
  {
    EaseType = 0,
    AnimationCurve = 1
  }

  public enum Target
  {
    Value = 0,
    GameObject = 1
  }

  public enum TweenId
  {
    None = 0,
    UseString = 1,
    UseTag = 2,
    UseGameObject = 3
  }
}
