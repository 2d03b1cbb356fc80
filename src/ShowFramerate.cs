using UnityEngine;

public class ShowFramerate : MonoBehaviour
{
	public bool			showInBuilds = true;
	public bool			showInPlay = true;
	public int          textSize = 10;

	int 				frameRange = 30;
	float[]				fpsBuffer;
	int 				fpsBufferIndex;
	float				fps;
	
	GUIStyle			textStyle = new GUIStyle ();
	
	void InitializeBuffer()
	{
		// Keeps the buffer non-empty so CalculateFPS never divides by zero.
		if(frameRange <= 0)
		{
			frameRange = 1;
		}
		fpsBuffer = new float[frameRange];
		fpsBufferIndex = 0;
	}
	
	void Start()
	{
		textStyle.fontStyle = FontStyle.Bold;
		textStyle.normal.textColor = Color.white;
		textStyle.fontSize = textSize;
	}
	
	void Update()
	{
		if(fpsBuffer == null || fpsBuffer.Length != frameRange)
		{
			InitializeBuffer();
		}
		UpdateBuffer();
		CalculateFPS();
	}
	
	void UpdateBuffer()
	{
		// Unscaled time keeps timeScale changes from skewing the reading.
		fpsBuffer[fpsBufferIndex++] = (1.0f / Time.unscaledDeltaTime);
		if(fpsBufferIndex >= frameRange)
		{
			fpsBufferIndex = 0;
		}
	}
	
	void CalculateFPS()
	{
		float sum = 0;
		for(int i = 0; i < frameRange; ++i)
		{
			sum += fpsBuffer[i];
		}
		// Averages all slots, so until the buffer fills the zero slots pull it down; 15 of 30
		// frames at 60 FPS reads 30.
		fps = sum / frameRange;
	}
	
	void OnGUI()
	{
		bool doShow = false;

#if UNITY_EDITOR
		if(showInPlay) doShow = true;
#else
		if(showInBuilds) doShow = true;
#endif

		if(doShow)
		{
			GUI.Label(new Rect(5, 5, 100, 25), fps.ToString("F2") + "FPS", textStyle);
		}
	}
}
