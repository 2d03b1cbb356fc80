/*
 * Runs OnGUI for the active actions in the active state of every active PlayMaker FSM that does
 * not handle GUI itself, skipping null entries and FSMs with no active state.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace com.dravevik.crowcountry
{
public class FullScreenColour : MonoBehaviour
{
	void OnGUI()
	{
		// Lets Unity skip the GUILayout pass for this component.
		useGUILayout = false;

		{
			for (var i = 0; i < PlayMakerFSM.FsmList.Count; i++)
			{
				PlayMakerFSM fsm = PlayMakerFSM.FsmList[i];

				if (fsm == null) {
					continue;
				}
                

				if (!fsm.Active) {
					continue;
				}

				// only run OnGUI here for FSMs that don't handle it themselves
				if (fsm.Fsm.ActiveState == null || fsm.Fsm.HandleOnGUI) { continue; }

				foreach (var fsmState in fsm.Fsm.ActiveState.Actions) {
					if (!fsmState.Active) {
						continue;
					}
					
					fsmState.OnGUI();
				}
			}
		}
	}
}

}
