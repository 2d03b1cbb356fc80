/*
 * PlayMaker action that, unless zapgirlEverGlobal is already true, searches save slots 1, 2 and 3
 * in order. It sets the flag true on the first slot whose saved CrystalCrows value is at least 42,
 * then finishes.
 */
using HutongGames.PlayMaker;
namespace com.dravevik.playmaker
{
    public class PMCheckForCrystalCrows : FsmStateAction {
        public FsmBool zapgirlEverGlobal;
        public override void OnEnter() {
            if(!zapgirlEverGlobal.Value) {
                bool found = FindCrows(1);
                if(!found) {
                    found = FindCrows(2);
                }
                if(!found) {
                    FindCrows(3);
                }
            }

            Finish();
        }
        protected bool FindCrows(int slotID) {
            CrowCountrySaveSlot slot = CrowCountrySave.LoadFromSlot(slotID);
            if(slot != null) {
                // doSet false reads the slot's globals without writing them into the live ones,
                // and LoadFromSlot's default leaves currentSaveCount alone.
                FsmVariables vars = CrowCountrySave.BytesToGlobals(slot.globalVarsBytes, false);
                if(vars != null) {
                    FsmInt crystalCrows = vars.GetFsmInt("CrystalCrows");
                    if(crystalCrows != null && crystalCrows.Value >= 42) {
                        UnityEngine.Debug.Log("Found CC slot "+slotID);
                        zapgirlEverGlobal.Value = true;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
