/*
 * Turns a GameObject in LateUpdate to face a target object, an offset from that object, or a world
 * position. It eases toward that facing and clamps the result to per-axis Euler limits.
 * lastRotation carries the eased rotation from frame to frame, and desiredRotation keeps the last
 * valid facing. currentSpeed ramps up to speed over speedRampTime and restarts on entry and
 * whenever the owner object changes. finishEvent is sent once the angle to the target is within
 * finishTolerance.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace com.dravevik.playmaker
{
	[ActionCategory(ActionCategory.Transform)]
	[Tooltip("Smoothly Rotates a Game Object so its forward vector points at a Target." +
	         " The target can be defined as a Game Object or a world Position. If you specify both, then the position will be used as a local offset from the object's position.")]
	public class SmoothLookAtWithLimit : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to rotate to face a target.")]
		public FsmOwnerDefault gameObject;
		
		[Tooltip("A target GameObject.")]
		public FsmGameObject targetObject;

		[Tooltip("The minimum angles for the limits")]
		public FsmVector3 angleLimitMin;
		
		[Tooltip("The maximum angles for the limits")]
		public FsmVector3 angleLimitMax;

		[Tooltip("Use local angles for limits")]
		public FsmBool limitIsLocal;
		
		[Tooltip("If the limit should smooth when crossing over threshold")]
		public FsmBool limitSmooth;

		[Tooltip("A target position. If a Target Object is defined, this is used as a local offset.")]
		public FsmVector3 targetPosition;

		[Tooltip("Used to keep the game object generally upright. If left undefined the world y axis is used.")]
		public FsmVector3 upVector;

		[Tooltip("Force the game object to remain vertical. Useful for characters.")]
		public FsmBool keepVertical;
		
		[HasFloatSlider(0.5f, 15f)]
		[Tooltip("How fast the look at moves.")]
		public FsmFloat speed;
		
		[HasFloatSlider(0f, 15f)]
		[Tooltip("How fast the speed ramps up to full")]
		public FsmFloat speedRampTime;

		[Tooltip("Draw a line in the Scene View to the look at position.")]
		public FsmBool debug;

		[Tooltip("If the angle to the target is less than this, send the Finish Event below. Measured in degrees.")]
		public FsmFloat finishTolerance;
		
		[Tooltip("Event to send if the angle to target is less than the Finish Tolerance.")]
		public FsmEvent finishEvent;
		
		private GameObject previousGo;
		private Quaternion lastRotation;
		private Quaternion desiredRotation;
		private float currentSpeed;

		public override void Reset()
		{
			gameObject = null;
			targetObject = null;
			targetPosition = new FsmVector3 { UseVariable = true };
			upVector = new FsmVector3 { UseVariable = true };
			keepVertical = true;
			debug = false;
			speed = 5f;
			speedRampTime = 0;
			finishTolerance = 1f;
			finishEvent = null;
			angleLimitMin = new FsmVector3(new Vector3(-90, -90, -90));
			angleLimitMax = new FsmVector3(new Vector3(90, 90, 90));
			limitIsLocal = true;
			limitSmooth = true;
			currentSpeed = 0;
		}

		/// <summary>
		/// Without this flag the FSM would not call OnLateUpdate, and the rotation would never be
		/// applied.
		/// </summary>
		public override void OnPreprocess()
		{
			Fsm.HandleLateUpdate = true;
		}
		
		public override void OnEnter()
		{
			previousGo = null;
			ResetSpeedRamp();
		}

		private void ResetSpeedRamp()
		{
			// A ramp time of 0 gives full speed at once, so the ramp division in DoSmoothLookAt
			// does not run.
			if (speedRampTime.Value == 0f)
			{
				currentSpeed = speed.Value;
				return;
			}

			currentSpeed = 0f;
		}

		public override void OnLateUpdate()
		{
			DoSmoothLookAt();
		}

		private void DoSmoothLookAt()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				return;
			}
			
			GameObject goTarget = targetObject.Value;
			if (goTarget == null && targetPosition.IsNone)
			{
				return;
			}
			
			// if new game object - get initial rotation
			if (previousGo != go)
			{
				lastRotation = go.transform.rotation;
				desiredRotation = lastRotation;
				previousGo = go;
				ResetSpeedRamp();
			}
			
			// get target position
			// use gameObject target and optional local offset position
			Vector3 targetPos;
			if (goTarget != null)
			{
				targetPos = !targetPosition.IsNone
								? goTarget.transform.TransformPoint(targetPosition.Value)
								: goTarget.transform.position;
			}

			// else use world position
			else
			{
				targetPos = targetPosition.Value;
			}

			// keep target on a horizontal plane by setting y component to this object
			if (keepVertical.Value)
			{
				targetPos.y = go.transform.position.y;
			}
			
			// find vector from current position to target position
			Vector3 targetVector = targetPos - go.transform.position;
			
			// make that vector the forward vector of a rotation - but don't set it yet
			if (targetVector != Vector3.zero && targetVector.sqrMagnitude > 0)
			{
				desiredRotation = Quaternion.LookRotation(targetVector, upVector.IsNone ? Vector3.up : upVector.Value);
			}
			
			if (currentSpeed < speed.Value)
			{
				// Adds speed divided by speedRampTime each second. For example, speed 5 and ramp 2
				// add 2.5 per second and reach 5 after 2 seconds.
				currentSpeed = currentSpeed + speed.Value * Time.deltaTime / speedRampTime.Value;
				if (currentSpeed > speed.Value)
				{
					currentSpeed = speed.Value;
				}
			}
			
			// orient current rotation towards target
			lastRotation = Quaternion.Slerp(lastRotation, desiredRotation, currentSpeed * Time.deltaTime);

			Quaternion toApply = lastRotation;
			if (limitIsLocal.Value && go.transform.parent != null)
			{
				// For local limits, the rotation is made relative to the parent before clamping
				// and turned back into world space afterwards.
				toApply = Quaternion.Inverse(go.transform.parent.rotation) * toApply;
			}
			Vector3 euler = toApply.eulerAngles;

			// eulerAngles lies between 0 and 360, so each axis is folded into -180 to 180. For
			// example, 350 becomes -10, which the default -90 limit allows.
			while(euler.x > 180)
			{
				euler.x -= 360;
			}
			while(euler.y > 180)
			{
				euler.y -= 360;
			}
			while(euler.z > 180)
			{
				euler.z -= 360;
			}
			while(euler.x < -180)
			{
				euler.x += 360;
			}
			while(euler.y < -180)
			{
				euler.y += 360;
			}
			while(euler.z < -180)
			{
				euler.z += 360;
			}
			
			// Each axis is clamped on its own. With the default limits, a yaw of 120 becomes 90
			// while x and z are unchanged.
			euler = Vector3.Max(euler, angleLimitMin.Value);
			euler = Vector3.Min(euler, angleLimitMax.Value);

			toApply = Quaternion.Euler(euler);

			if (limitIsLocal.Value && go.transform.parent != null)
			{
				toApply = go.transform.parent.rotation * toApply;
			}

			// With limitSmooth, the eased rotation is pulled back to the clamped one, so easing
			// continues from the limit. Without it, lastRotation keeps moving past the limit, and
			// the shown rotation stays at the limit until the eased rotation comes back within
			// range.
			if (limitSmooth.Value)
			{
				lastRotation = toApply;	
			}

			// set the rotation of the aiming object
			go.transform.rotation = toApply;
			
			// draw debug ray
			if (debug.Value)
			{
				Debug.DrawLine(go.transform.position, targetPos, Color.grey);
			}
			
			// check if we have a target, finish tolerance and the object is 'close enough' to target
			if (finishEvent != null &&
					Mathf.Abs(Vector3.Angle((targetPos - go.transform.position), go.transform.forward)) <= finishTolerance.Value)
			{
				Fsm.Event(finishEvent);
			}
		}
	}
}
