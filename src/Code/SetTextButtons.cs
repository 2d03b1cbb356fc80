/*
 * Swaps the sprite sheet of a TextMeshPro sprite asset to match the global PlayMaker integer
 * "Control Mode". Update polls that value every frame but only rewrites the asset when the value
 * differs from the one last applied.
 */
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;
using TMPro;

namespace Code
{
    public class SetTextButtons : MonoBehaviour
    {
        public List<Texture> buttonTextures;
        public TMP_SpriteAsset spriteAsset;

        /// <summary>
        /// Starts at -1 so the first frame with any other mode value applies a texture.
        /// </summary>
        private int _lastControlMode = -1;
        
        // Update is called once per frame
        void Update()
        {
            int controlMode = FsmVariables.GlobalVariables.GetFsmInt("Control Mode").Value;
            if (controlMode != _lastControlMode)
            {
                _lastControlMode = controlMode;

                // Mode 0, negatives and values past the list fall back to index 0. For example,
                // mode 3 with three textures uses index 0, so the list needs at least one entry.
                if (controlMode > 0 && controlMode < buttonTextures.Count)
                {
                    spriteAsset.spriteSheet = buttonTextures[controlMode];
                }
                else
                {
                    spriteAsset.spriteSheet = buttonTextures[0];
                }
                
                // The material keeps its own texture reference, so it is pointed at the new sheet
                // as well.
                spriteAsset.material.mainTexture = spriteAsset.spriteSheet;
            }
        }
    }
}
