/*
 * Reset hook for every PlayMaker FSM under this object, inactive ones included. Awake snapshots
 * each FSM's variable values as its defaults, and DoReset re-enables each FSM and restores those
 * values, so DoReset relies on Awake having run first.
 */
using com.dravevik.general.reset;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
namespace com.dravevik.playmaker
{
    /// <summary>
    /// Resets all playmaker vars for the given game object. Need to use with the reset function.
    /// </summary>
    public class PlayMakerVarReset : AbstractResetter
    {
        public void Awake()
        {
           
            PlayMakerFSM[] fsms = GetComponentsInChildren<PlayMakerFSM>(true);
            Debug.Log("Registering reset vars");
            if (fsms != null)
            {
                foreach (PlayMakerFSM fsm in fsms)
                {
                    // FSMs that don't restart on enable are logged before their values are saved.
                    if (fsm.Fsm.RestartOnEnable == false)
                        Debug.Log(fsm);
                    fsm.Fsm.SaveDefaultVariableValues();
                }
            }
        }

        public override void DoReset()
        {
            PlayMakerFSM[] fsms = GetComponentsInChildren<PlayMakerFSM>(true);
            if (fsms != null)
            {
                foreach (PlayMakerFSM fsm in fsms)
                {
                    // Each FSM is enabled again, so one switched off during play is running after
                    // a reset.
                    fsm.enabled = true;
                    fsm.Fsm.ResetVariableValues();
                }
            }
        }

        private void FindDisabled()
        {
            PlayMakerFSM[] fsms = GetComponentsInChildren<PlayMakerFSM>(true);
            if (fsms != null)
            {
                foreach (PlayMakerFSM fsm in fsms)
                {
                    // Passing the FSM as the log context lets a click on the entry select it in
                    // the editor.
                    if(!fsm.enabled) Debug.Log(fsm.name,fsm);
                }
            }
        }
    }
}
