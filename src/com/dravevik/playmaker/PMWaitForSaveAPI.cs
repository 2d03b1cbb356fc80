/*
 * A PlayMaker action that finishes as soon as its state is entered.
 */
using HutongGames.PlayMaker;
using UnityEngine;


namespace com.dravevik.playmaker
{
public class PMWaitForSaveAPI : FsmStateAction
{

	public override void OnEnter()
	{
		Finish();
	}

	public override void OnUpdate()
	{

	}

}

}
