/*
 * Randomizes the target's local or world rotation as Euler angles; Reset makes each axis range a
 * full turn, 0 to 360 degrees. Axes left out keep the values Unity reports through eulerAngles.
 */
using UnityEngine;

namespace com.dravevik.general.transform
{
	public class RandomRotation : AbstractRandomTransformElement 
	{
		public bool local = true;

        protected override void Reset()
        {
            base.Reset();
            xMin = 0;
            yMin = 0;
            zMin = 0;
            xMax = 360;
            yMax = 360;
            zMax = 360;
        }

        protected override Vector3 GetVal ()
		{
			if(local)
			{
				return target.localRotation.eulerAngles;
			}
			else
			{
				return target.rotation.eulerAngles;
			}
		}

		protected override void SetVal (Vector3 val)
		{
			if(local)
			{
                target.localRotation = Quaternion.Euler(val);
			}
			else
			{
                target.rotation = Quaternion.Euler(val);
			}
		}
	}
}
