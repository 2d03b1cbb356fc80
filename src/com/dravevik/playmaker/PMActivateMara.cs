/*
 * PlayMaker action that places the shared character-and-camera copy at a start point with the
 * given character and camera yaw through MaraLoader.SetPosition, then finishes; a MaraLoader must
 * already have built that copy.
 */
using Code.com.dravevik.crowcountry;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace com.dravevik.playmaker
{
	[ActionCategory((ActionCategory)42)]
	public class PMActivateMara : FsmStateAction
	{
		public FsmGameObject startPoint;
		public FsmFloat rotationCharacter;
		public FsmFloat rotationCamera;

		public override void OnEnter()
		{
			MaraLoader.SetPosition(startPoint.Value.transform, rotationCharacter.Value, rotationCamera.Value);
			Finish();
		}

		/// <summary>
		/// When no start point is set, fills the fields from other actions in this state. A
		/// GetPosition's game object becomes the start point, the first SetRotation's yAngle the
		/// character rotation and the second the camera rotation; any later SetRotation is ignored.
		/// </summary>
		public override string ErrorCheck()
		{
			if (startPoint.Value == null)
			{
				int count = 0;
				foreach (var action in State.Actions)
				{
					if (action is GetPosition)
					{
						var srt = action as GetPosition;
						startPoint.Value = srt.gameObject.GameObject.Value;
					}
					if (action is SetRotation)
					{
						var srt = action as SetRotation;
						if (count == 0)
						{
							rotationCharacter.Value = srt.yAngle.Value;
						}
						else if(count == 1)
						{
							rotationCamera.Value = srt.yAngle.Value;
						}

						count++;
					}
				}
			}
			return base.ErrorCheck();
		}
	}
}
