/*
 * Serializable enums naming ten gamepad buttons and three directional inputs; the attribute lets
 * Unity store fields of these types.
 */
using System;

namespace HutongGames.PlayMaker
{
  [Serializable]
  public enum GamepadButton
  {
    ButtonNorth = 0,
    ButtonEast = 1,
    ButtonWest = 2,
    ButtonSouth = 3,
    LeftTrigger = 4,
    RightTrigger = 5,
    LeftShoulder = 6,
    RightShoulder = 7,
    SelectButton = 8,
    StartButton = 9
  }

  [Serializable]
  public enum GamepadStick
  {
    LeftStick = 0,
    RightStick = 1,
    DPad = 2
  }
}
