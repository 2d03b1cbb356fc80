/*
 * A PlayMaker action that asks the platform API to show the store page and finishes in the same
 * frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;

using Code.com.dravevik.general.apis;

namespace com.dravevik.playmaker
{
[ActionCategory(ActionCategory.Save)]
public class PMShowSteamPage : FsmStateAction
{

	public override void OnEnter()
	{
		Code.com.dravevik.general.apis.PlatformAPI.ShowStorePage();
		Finish();
	}

}

}
