/*
 * Holds an enum naming which per-frame callback runs an action.
 */
using UnityEngine;

public class PlayMakerActionsUtils
{
	public enum EveryFrameUpdateSelector
	{
		OnUpdate,
		OnLateUpdate,
		OnFixedUpdate
	}
}
