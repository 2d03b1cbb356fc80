/*
 * Deactivates the target GameObject with probability chanceOfDeactivating, checked in Awake and/or
 * OnEnable per the flags; it never reactivates anything.
 */
using UnityEngine;

namespace com.dravevik.general.transform
{
	public class RandomDeactivate : MonoBehaviour 
	{
		public float chanceOfDeactivating = 0.5f;
		public bool onAwake = true;
        public GameObject target;
        public bool onEnable;

        void OnValidate()
        {
            if(target == null)
            {
                target = gameObject;
            }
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
            if (onEnable)
            {
                DoRandom();
            }
        }

        void DoRandom()
		{
			// Random.value is at least 0, so a chance of 0 never deactivates; 0.5 does so about
			// half the time.
			if(Random.value < chanceOfDeactivating)
			{
				target.SetActive(false);
			}
		}
	}
}
