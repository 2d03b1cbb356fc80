/*
 * Lets the number-row keys 1 to 9 and 0 each toggle the active state of one assigned GameObject,
 * once per key press.
 */
using UnityEngine;

public class DebugEnableDisabler : MonoBehaviour
{
	// Editor-assigned references
	public GameObject object1, object2, object3, object4, object5, object6, object7, object8, object9, object0;
	
	/// <summary>
	/// The checks are independent, so several keys pressed in one frame toggle all their objects,
	/// and an empty slot just ignores its key.
	/// </summary>
	void Update ()
	{
		// Numerical ID to key assignments for debug enabling/disabling of objects
		if(object1 != null && Input.GetKeyDown(KeyCode.Alpha1))
		{
			// Flips activeSelf, the object's own flag, so a child under an inactive parent still
			// changes state while it stays hidden.
			object1.SetActive(!object1.activeSelf);
		}
		if(object2 != null && Input.GetKeyDown(KeyCode.Alpha2))
		{
			object2.SetActive(!object2.activeSelf);
		}
		if(object3 != null && Input.GetKeyDown(KeyCode.Alpha3))
		{
			object3.SetActive(!object3.activeSelf);
		}
		if(object4 != null && Input.GetKeyDown(KeyCode.Alpha4))
		{
			object4.SetActive(!object4.activeSelf);
		}
		if(object5 != null && Input.GetKeyDown(KeyCode.Alpha5))
		{
			object5.SetActive(!object5.activeSelf);
		}
		if(object6 != null && Input.GetKeyDown(KeyCode.Alpha6))
		{
			object6.SetActive(!object6.activeSelf);
		}
		if(object7 != null && Input.GetKeyDown(KeyCode.Alpha7))
		{
			object7.SetActive(!object7.activeSelf);
		}
		if(object8 != null && Input.GetKeyDown(KeyCode.Alpha8))
		{
			object8.SetActive(!object8.activeSelf);
		}
		if(object9 != null && Input.GetKeyDown(KeyCode.Alpha9))
		{
			object9.SetActive(!object9.activeSelf);
		}
		if(object0 != null && Input.GetKeyDown(KeyCode.Alpha0))
		{
			object0.SetActive(!object0.activeSelf);
		}
	}
}
