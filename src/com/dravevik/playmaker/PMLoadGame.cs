/*
 * A PlayMaker action that loads a save slot, or the bytes of a TextAsset if one is assigned. It
 * writes the saved globals back through the filter, puts the saved scene name into sceneToLoad,
 * and finishes at once.
 */
using HutongGames.PlayMaker;
using UnityEngine;


namespace com.dravevik.playmaker
{
[ActionCategory(ActionCategory.Save)]
public class PMLoadGame : FsmStateAction
{
	
	public FsmInt 			slotID;
	public FsmString 		sceneToLoad;
	public bool				isGameplay = true;

	public PMGlobalVarFilter filter;

	public TextAsset bytesToLoad;

	public override void OnEnter()
	{
		CrowCountrySaveSlot result;
		if(bytesToLoad != null)
		{
			result = CrowCountrySave.BytesToSaveSlot(bytesToLoad.bytes);
			// Only the TextAsset path resets currentSaveCount to 0. Loading from a slot leaves it
			// unchanged.
			CrowCountrySave.currentSaveCount = 0;
		}
		else
		{
			result = CrowCountrySave.LoadFromSlot(slotID.Value, isGameplay);
		}
		
		if(result != null)
		{
			CrowCountrySave.BytesToGlobals(result.globalVarsBytes, true, filter);
			if(sceneToLoad != null)
			{
				sceneToLoad.Value = result.lastSavePointScene;
			}
		}

		Debug.Log("Load slot " + slotID.Value + " - " + result);
		this.Finish();
	}



}

}
