/// <summary>
/// Properties an animation can drive: position, rotation, scale, sprite alpha or canvas alpha.
/// </summary>
public enum PropType
{
  POSITION = 0,
  ROTATION = 1,
  SCALE = 2,
  SPRITE_ALPHA = 3,
  CANVAS_ALPHA = 4
}
