using System;
using UnityEngine;

namespace com.dravevik.general.transform
{
	/// <summary>
	/// Mirrors the target by negating chosen localScale axes at random, in Awake and/or OnEnable
	/// per the flags; OnValidate defaults target to this object's transform.
	/// </summary>
	public class RandomFlip : MonoBehaviour 
	{
		public Transform target;
		public float chanceOfFlipping = 0.5f;
		public bool flipX = true;
		public bool flipY = true;
		public bool flipZ = true;
		public bool onAwake = true;
		public bool flipAllSame = false;
        public bool onEnable;

        void OnValidate()
        {
            if (target == null)
            {
                target = transform;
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
            // One roll decides for all selected axes together, so with chance 0.5 either all of
            // them flip or none do.
            if (flipAllSame)
            {
                if (UnityEngine.Random.value < chanceOfFlipping)
                {
                    Vector3 scale = target.localScale;
                    if (flipX)
                    {
                        // Negating rather than setting a sign means each run toggles relative to
                        // the current scale, so repeated OnEnable runs can flip back.
                        scale.x *= -1;
                    }
                    if (flipY)
                    {
                        scale.y *= -1;
                    }
                    if (flipZ)
                    {
                        scale.z *= -1;
                    }
                    target.localScale = scale;
                }
            }
            else
            {
                // Each selected axis rolls on its own; with all three axes and chance 0.5, each
                // flips independently half the time, and all three flip 1 time in 8.
                Vector3 scale = target.localScale;
                if (flipX && UnityEngine.Random.value < chanceOfFlipping)
                {
                    scale.x *= -1;
                }
                if (flipY && UnityEngine.Random.value < chanceOfFlipping)
                {
                    scale.y *= -1;
                }
                if (flipZ && UnityEngine.Random.value < chanceOfFlipping)
                {
                    scale.z *= -1;
                }
                target.localScale = scale;
            }
		}
	}
}
