/*
 * PlayMaker action that copies CrowCountrySave's shared save counter into saveCount and finishes.
 */
using HutongGames.PlayMaker;
namespace com.dravevik.playmaker
{
    public class PMGetSaveCount : FsmStateAction {
        public FsmInt saveCount;
        public override void OnEnter() {
            saveCount.Value = CrowCountrySave.currentSaveCount;
            Finish();
        }
    }
}
