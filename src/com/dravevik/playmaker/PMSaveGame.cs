/*
 * A PlayMaker action that serializes the filtered globals and writes them to the chosen slot
 * together with the save point's scene and name. It sends isSuccess or isFailure depending on the
 * returned bool.
 */
using HutongGames.PlayMaker;
using UnityEngine;


namespace com.dravevik.playmaker
{
[ActionCategory(ActionCategory.Save)]
public class PMSaveGame : FsmStateAction
{

	public FsmInt 			slotID;
	public FsmString		savePointName;
	public FsmString 		savePointScene;
	[Tooltip("Event to send if the save is successful")]
	public FsmEvent			isSuccess;
	[Tooltip("Event to send if the save is failed")]
	public FsmEvent			isFailure;
	/// <summary>
	/// Defaults to false here but to true in PMLoadGame.
	/// </summary>
	public bool				isGameplay = false;

	
	public PMGlobalVarFilter filter;

	public override void OnEnter()
	{
		byte[] data = CrowCountrySave.GlobalsToBytes(filter);
		bool result = CrowCountrySave.SaveToSlot(slotID.Value, data, savePointScene.Value, savePointName.Value, isGameplay);
		Debug.Log("Saved slot " + slotID.Value + " - " + result);
		if(result)
		{
			this.Fsm.Event(isSuccess);
		}
		else
		{
			this.Fsm.Event(isFailure);
		}
	}



}

}
