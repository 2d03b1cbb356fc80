/*
 * Randomizes localScale; with useXForAll, the x value is copied into y and z so the scale stays
 * uniform.
 */
using System;
using UnityEngine;

namespace com.dravevik.general.transform
{
	public class RandomScale : AbstractRandomTransformElement 
	{
		public bool useXForAll = true;

        protected override void Reset()
        {
            base.Reset();
            xMin = 1f;
            yMin = 1f;
            zMin = 1f;
            xMax = 1f;
            yMax = 1f;
            zMax = 1f;
        }

        protected override Vector3 GetVal () 
		{
			return target.localScale;
		}

		protected override void SetVal (Vector3 val) 
		{
			if(useXForAll)
			{
				if(!useX)
				{
					// When the base class did not roll x, it is rolled here only as the source for
					// y and z and then restored; range 1 to 2 with value 0.5 gives y and z 1.5.
					val.x = UnityEngine.Random.value * (xMax - xMin) + xMin;
				}
				if(useY)
				{
					val.y = val.x;
				}
				if(useZ)
				{
					val.z = val.x;
				}
				if(!useX)
				{
					val.x = target.localScale.x;
				}
			}
			target.localScale = val;
		}

		protected override bool UseXMinMax()
		{
			return useXForAll || useX;
		}

		protected override bool UseYMinMax()
		{
			return useY && !useXForAll;
		}

		protected override bool UseZMinMax()
		{
			return useZ && !useXForAll;
		}

	}
}
