using UnityEngine;

namespace com.dravevik.general.utils
{
	/// <summary>
	/// Hides the system cursor and keeps it hidden while this component is enabled.
	/// </summary>
	public class HideMouse : MonoBehaviour 
	{
		// Update is called every frame
		void Update () 
		{
            // Checked every frame, so anything else that shows the cursor is undone on the next
            // frame.
            if(Cursor.visible)
            {
                Cursor.visible = false;
            }
		}
	}
}
