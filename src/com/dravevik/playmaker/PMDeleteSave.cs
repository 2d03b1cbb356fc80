/*
 * PlayMaker action that deletes the save file for slotID. It sends isSuccess when a file was
 * removed, and isFailure when the folder or file was missing or the delete threw.
 */
using HutongGames.PlayMaker;

namespace com.dravevik.playmaker {
	[ActionCategoryAttribute((ActionCategory)42)]
	public class PMDeleteSave : FsmStateAction {
		public FsmInt slotID;

        [Tooltip("Event to send if the save is successful")]
        public FsmEvent isSuccess;

        [Tooltip("Event to send if the save is failed")]
        public FsmEvent isFailure;
		public override void OnEnter()
		{
            bool success = CrowCountrySave.DeleteSlot(slotID.Value);
            Fsm.Event(success ? isSuccess : isFailure);
		}

		
	}
}
