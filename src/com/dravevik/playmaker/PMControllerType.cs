/*
 * Two checks run in order and the first positive one wins: first the type of Steam Input's first
 * controller, then Rewired joystick names. The outcome decides which of two FSM events is sent on
 * entry. The Steam check is skipped when the Steam client isn't valid.
 */
using System.Linq;
using HutongGames.PlayMaker;
using Rewired;
using Steamworks;
using Controller = Steamworks.Controller;

namespace com.dravevik.playmaker {
    /// <summary>
    /// Checks if the current controller is a PS4/DualSense/PS5 using Steamworks and falls back to Rewired
    /// </summary>
    public class PMControllerType : FsmStateAction {
        [Tooltip("Event to send if controller is PlayStation")]
        public HutongGames.PlayMaker.FsmEvent isPlayStation;
        [Tooltip("Event to send if controller is not PlayStation")]
        public HutongGames.PlayMaker.FsmEvent isOther;

        public override void OnEnter() {
            var isPlaystation = false;
            if (SteamClient.IsValid)
            {
                // RunFrame refreshes Steam Input's state so the controller list reflects the pads
                // connected now.
                SteamInput.RunFrame();
                if (Enumerable.Any(SteamInput.Controllers))
                {
                    // Only the first Steam controller is checked; the PS3, PS4 and PS5 input types
                    // count as PlayStation.
                    var steamController = Enumerable.First(SteamInput.Controllers);
                    if (!isPlaystation && steamController.InputType == InputType.PS4Controller)
                    {
                        isPlaystation = true;
                    }

                    if (!isPlaystation && steamController.InputType == InputType.PS3Controller)
                    {
                        isPlaystation = true;
                    }

                    if (!isPlaystation && steamController.InputType == InputType.PS5Controller)
                    {
                        isPlaystation = true;
                    }
                }
            }

            // Rewired is consulted only when Steam gave no PlayStation answer, whether because the
            // client isn't valid, no pad is listed or the pad is of another type.
            if (!isPlaystation && ReInput.controllers.joystickCount > 0)
            {
                Rewired.Controller controller = ReInput.controllers.GetController(ControllerType.Joystick, 0);
                string controllerName = null;
                if (controller != null)
                {
                    controllerName = controller.name;
                }

                if (string.IsNullOrEmpty(controllerName))
                {
                    // If joystick 0 is missing or has an empty name, joystick 1 is tried.
                    controller = ReInput.controllers.GetController(ControllerType.Joystick, 1);
                    if (controller != null)
                    {
                        controllerName = controller.name;
                    }
                }

                if (!string.IsNullOrEmpty(controllerName))
                {
                    // Lowercasing first makes the substring checks below case-insensitive, so any
                    // capitalization of these words anywhere in the name counts.
                    controllerName = controllerName.ToLower();
                    if (controllerName.Contains("sony"))
                    {
                        isPlaystation = true;
                    }

                    if (controllerName.Contains("dualshock"))
                    {
                        isPlaystation = true;
                    }
                    
                    if (controllerName.Contains("dualsense"))
                    {
                        isPlaystation = true;
                    }
                }
            }

            // Exactly one of the two events is sent on each entry.
            if (isPlaystation) Fsm.Event(isPlayStation);
            else Fsm.Event(isOther);
        }
    }
}
