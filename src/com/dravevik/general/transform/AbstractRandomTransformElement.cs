/*
 * Base for components that randomize one Vector3 of a Transform: DoRandom reads it through the
 * subclass's GetVal, replaces each axis whose use flag is set with a uniform value between that
 * axis's min and max, and writes it back through SetVal. It runs in Awake when onAwake is set and
 * in OnEnable when onEnable is set, so with both it runs twice on first activation.
 */
using System;
using UnityEngine;

namespace com.dravevik.general.transform
{
	public abstract class AbstractRandomTransformElement : MonoBehaviour 
	{
		public bool useX = true;
		public bool useY = true;
		public bool useZ = true;
		public float xMin;
		public float xMax;
		public float yMin;
		public float yMax;
		public float zMin;
		public float zMax;
		public bool onAwake = true;
		public Transform target;
        public bool onEnable;

        protected abstract Vector3 GetVal();
        protected abstract void SetVal(Vector3 val);

        void OnValidate()
        {
            if (target == null)
            {
                target = transform;
            }
        }

        protected virtual void Reset()
        {
            OnValidate();
        }

        protected virtual bool UseXMinMax()
		{
			return true;
		}

		protected virtual bool UseYMinMax()
		{
			return true;
		}

		protected virtual bool UseZMinMax()
		{
			return true;
		}

		void Awake()
		{
            if (onAwake)
            {
                DoRandom();
            }
		}

        private void OnEnable()
        {
            if(onEnable)
            {
                DoRandom();
            }
        }

        void DoRandom()
		{
			Vector3 val = GetVal();
			if(useX)
			{
				val.x = GetRandom(xMin, xMax);
			}
			if(useY)
			{
				val.y = GetRandom(yMin, yMax);
			}
			if(useZ)
			{
				val.z = GetRandom(zMin, zMax);
			}
			SetVal(val);
		}

		float GetRandom(float min, float max)
		{
			float diff = max - min;
			// Linear mix: min 2, max 6 and value 0.25 give 3; a min above max still works,
			// counting down.
			return min + diff * UnityEngine.Random.value;
		}
	}
}
