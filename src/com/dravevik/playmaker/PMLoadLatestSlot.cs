/*
 * A PlayMaker action that loads whichever of save slots 1 to 3 has the greatest lastSaveTime into
 * the PlayMaker globals. It then sends loadedData, or noData when all three slots are empty.
 */
using HutongGames.PlayMaker;
using UnityEngine;


namespace com.dravevik.playmaker
{
public class PMLoadLatestSlot : FsmStateAction {

	public FsmEvent			loadedData;
	public FsmEvent			noData;
	public FsmString 		sceneToLoad;
	public PMGlobalVarFilter filter;

	public override void OnEnter()
	{
		Debug.Log("Loading Latest Slot");
		CrowCountrySaveSlot slot1 = CrowCountrySave.LoadFromSlot(1, false);
		CrowCountrySaveSlot slot2 = CrowCountrySave.LoadFromSlot(2, false);
		CrowCountrySaveSlot slot3 = CrowCountrySave.LoadFromSlot(3, false);
		Debug.Log("Slot 1 " + slot1);
		Debug.Log("Slot 2 " + slot2);
		Debug.Log("Slot 3 " + slot3);
		CrowCountrySaveSlot final = slot1;
		// A later slot replaces the current pick only if it is strictly newer, so on a tie the
		// lower slot number wins. Empty slots are passed over.
		if(slot2 != null)
		{
			if(final == null)
			{
				final = slot2;
				Debug.Log("Making Slot 2 latest");
			}
			else if(slot2.lastSaveTime > final.lastSaveTime)
			{
				final = slot2;
				Debug.Log("Making Slot 2 latest");
			}
		}

		if(slot3 != null)
		{
			if(final == null)
			{
				final = slot3;
				Debug.Log("Making Slot 3 latest");
			}
			else if(slot3.lastSaveTime > final.lastSaveTime)
			{
				final = slot3;
				Debug.Log("Making Slot 3 latest");
			}
		}

		if(final != null)
		{
			Debug.Log("We have a slot!");
			// Globals are restored with the same arguments PMLoadGame uses.
			CrowCountrySave.BytesToGlobals(final.globalVarsBytes, true, filter);
			if(sceneToLoad != null)
			{
				sceneToLoad.Value = final.lastSavePointScene;
			}

			// The chosen slot's save number becomes the current save count.
			CrowCountrySave.currentSaveCount = final.lastSaveNumber;
			Debug.Log("Load scene " + sceneToLoad.Value);
			this.Fsm.Event(loadedData);
		}
		else
		{
			Debug.Log("No slot data");
			this.Fsm.Event(noData);
		}
	}
}

}
