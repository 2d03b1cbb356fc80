/*
 * Shared enums and string constants. FileActionResult reports the outcome of a file operation,
 * FsmVariableType picks a variable kind with All as 0, VariableAction names the copy direction
 * between a variable and a pool, and GameObjectPropertyTag holds fixed tag strings.
 */
namespace ChristopherCreates.SmoothSave
{
  public enum FileActionResult
  {
    Success = 0,
    NotFound = 1,
    AccessError = 2
  }

  public enum FsmVariableType
  {
    All = 0,
    Bool = 1,
    Color = 2,
    Float = 3,
    GameObject = 4,
    Int = 5,
    Quaternion = 6,
    Rect = 7,
    String = 8,
    Vector2 = 9,
    Vector3 = 10,
    Array = 11,
    Enum = 12
  }

  /// <summary>
  /// Each tag starts with a colon and the same short prefix, followed by a GameObject member path.
  /// </summary>
  public static class GameObjectPropertyTag
  {
    public const string Active = ":SSGOactiveSelf";
    public const string Layer = ":SSGOlayer";
    public const string Name = ":SSGOname";
    public const string Tag = ":SSGOtag";
    public const string Position = ":SSGOtransform.position";
    public const string Rotation = ":SSGOtransform.rotation";
    public const string Scale = ":SSGOtransform.localScale";
  }

  public enum VariableAction
  {
    CopyVariableToPool = 0,
    CopyPoolToVariable = 1
  }
}
