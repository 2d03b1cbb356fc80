/*
 * PlayMaker action that stores "mac" in platformString in the macOS editor or player, and "win" on
 * every other platform, Linux and mobile included, then finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace com.dravevik.playmaker
{
	[ActionCategoryAttribute((ActionCategory)34)]
	public class PMGetPlatform : FsmStateAction
	{
		[UIHint(UIHint.Variable)]
		public FsmString platformString;
		public override void OnEnter()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.OSXPlayer:
					platformString.Value = "mac";
					break;
				default:
					platformString.Value = "win";
					break;
			}
			Finish();
		}
	}
}
