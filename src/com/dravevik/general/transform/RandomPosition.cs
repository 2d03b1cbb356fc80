/*
 * Feeds the target's local or world position to the shared randomizer. Reset sets every range to
 * 0, so enabled axes land on 0 until ranges are edited.
 */
using UnityEngine;

namespace com.dravevik.general.transform
{
	public class RandomPosition : AbstractRandomTransformElement 
	{
		public bool local = true;

        protected override void Reset()
        {
            base.Reset();
            xMin = 0;
            yMin = 0;
            zMin = 0;
            xMax = 0;
            yMax = 0;
            zMax = 0;
        }

        protected override Vector3 GetVal ()
		{
			if(local)
			{
				return target.localPosition;
			}
			else
			{
				return target.position;
			}
		}

		protected override void SetVal (Vector3 val)
		{
			if(local)
			{
				target.localPosition = val;
			}
			else
			{
				target.position = val;
			}
		}
	}
}
