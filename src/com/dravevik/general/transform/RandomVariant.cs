/*
 * Activates one random GameObject from variants and deactivates the rest, in Awake and/or OnEnable
 * per the flags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.dravevik.general.transform
{
	public class RandomVariant : MonoBehaviour 
	{
		public List<GameObject> variants;
		public bool onAwake = true;
        public bool onEnable;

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
			int index = UnityEngine.Random.Range(0, variants.Count);
			// Turning all off first means only the chosen entry ends active; an empty list leaves
			// both loops idle.
			for(int i = 0; i < variants.Count; i++)
			{
				variants[i].SetActive(false);
			}
			for(int i = 0; i < variants.Count; i++)
			{
				if(i == index)
				{
					variants[i].SetActive(true);
				}
			}
		}
	}
}
