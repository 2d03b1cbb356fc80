/*
 * Assigns one randomly chosen entry of materials, either to the target renderer or to every
 * renderer in targets, in Awake and/or OnEnable per the flags. A materialIndex of 0 or below sets
 * the renderer's sharedMaterial; a higher value replaces only that material slot, and renderers
 * with fewer slots are left alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.dravevik.general.transform
{
	public class RandomMaterial : MonoBehaviour 
	{
		public Renderer target;
		public List<Renderer> targets;
        public List<Material> materials;
        public int materialIndex = 0;
		public bool singleTarget = true;
		public bool onAwake = true;
        public bool onEnable;

        void OnValidate()
        {
            if (target == null)
            {
                target = GetComponent<Renderer>();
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
			// The upper bound is exclusive, so with three materials matIndex is 0, 1 or 2; this
			// one roll is shared by all targets.
			int matIndex = UnityEngine.Random.Range(0, materials.Count);
            if (materialIndex <= 0)
            {
                if (singleTarget)
                {
                    target.sharedMaterial = materials[matIndex];
                }
                else
                {
                    for (int i = 0; i < targets.Count; i++)
                    {
                        targets[i].sharedMaterial = materials[matIndex];
                    }
                }
            }
            else
            {
                if (singleTarget)
                {
                    if (materialIndex < target.sharedMaterials.Length)
                    {
                        // sharedMaterials returns a copy of the array, so the slot is changed on
                        // the copy and the array assigned back; editing it in place would not
                        // reach the renderer.
                        var mats = target.sharedMaterials;
                        mats[materialIndex] = materials[matIndex];
                        target.sharedMaterials = mats;
                    }
                }
                else
                {
                    for (int i = 0; i < targets.Count; i++)
                    {
                        var t = targets[i];
                        if(materialIndex < t.sharedMaterials.Length)
                        {
                            var mats = t.sharedMaterials;
                            mats[materialIndex] = materials[matIndex];
                            t.sharedMaterials = mats;
                        }
                    }
                }
            }
		}
	}
}
