/*
 * One breakpoint of the typer's time warp: after time seconds, TransformTime advances reveal time
 * at speed times real time; the private methods set preset speeds.
 */
using UnityEngine;

namespace com.dravevik.general.text
{
    [System.Serializable]
	public class TimeRevealSpeed
	{
		public float time = 0;
        public float speed = 1f;

        void SetSpeed0()
        {
            speed = 0;
        }
        void SetSpeed05()
        {
            speed = 0.5f;
        }
        void SetSpeed08()
        {
            speed = 0.8f;
        }
        void SetSpeed1()
        {
            speed = 1f;
        }
        void SetSpeed13()
        {
            speed = 1.3f;
        }
    }
}
