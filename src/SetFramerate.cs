using UnityEngine;

public class SetFramerate : MonoBehaviour {
	public int framerate = 60;
	
	// Update is called once per frame
	void Update ()
	{
		// Reapplied every frame so Inspector edits to framerate take effect during play.
		Application.targetFrameRate = framerate;
	}
}
