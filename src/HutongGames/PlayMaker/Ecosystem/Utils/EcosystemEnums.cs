/*
 * Enums that choose what a PlayMaker action works on: a camera, an owner, an event or FSM
 * receiver, a variable source, and the variable kind to accept, where Any is 0 and comes before
 * the specific kinds.
 */
namespace HutongGames.PlayMaker.Ecosystem.Utils
{
  public enum CameraSelectionOptions
  {
    MainCamera = 0,
    Owner = 1,
    SpecifyGameObject = 2
  }

  public enum OwnerSelectionOptions
  {
    Owner = 0,
    SpecifyGameObject = 1
  }

  public enum ProxyEventTarget
  {
    Owner = 0,
    GameObject = 1,
    /// <summary>
    /// BroadCastAll appears only among the event targets, not among the FSM or variable targets.
    /// </summary>
    BroadCastAll = 2,
    FsmComponent = 3
  }

  public enum ProxyFsmTarget
  {
    Owner = 0,
    GameObject = 1,
    FsmComponent = 2
  }

  public enum ProxyFsmVariableTarget
  {
    Owner = 0,
    GameObject = 1,
    GlobalVariable = 2,
    FsmComponent = 3
  }

  public enum VariableSelectionChoice
  {
    Any = 0,
    Float = 1,
    Int = 2,
    Bool = 3,
    GameObject = 4,
    String = 5,
    Vector2 = 6,
    Vector3 = 7,
    Color = 8,
    Rect = 9,
    Material = 10,
    Texture = 11,
    Quaternion = 12,
    Object = 13
  }
}
