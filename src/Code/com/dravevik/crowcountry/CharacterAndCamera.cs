/*
 * Places a character and its camera at a start point and switches the whole rig on or off.
 * Deactivate also stops all DOTween tweens and runs every listed resetter, so the next activation
 * starts from a reset state.
 */
using System.Collections.Generic;
using com.dravevik.general.reset;
using DG.Tweening;
using UnityEngine;

namespace Code.com.dravevik.crowcountry
{
    public class CharacterAndCamera : MonoBehaviour
    {
        public GameObject character;
        public GameObject camera;
        public GameObject cameraRotateMe;
        
        public List<AbstractResetter> resetters;
        
        /// <summary>
        /// Yaw-only rotations are built from the two angles. The start point's world position is
        /// written as local position, with the character 0.201 below the camera. cameraRotateMe is
        /// reset to identity so earlier camera rotation does not carry over.
        /// </summary>
        public void SetPosition(Transform startPoint, 
            float rotationCharacter, 
            float rotationCamera) {
            Quaternion charRot = Quaternion.Euler(0, rotationCharacter, 0);
            Quaternion camRot = Quaternion.Euler(0, rotationCamera, 0);
            Vector3 pos = startPoint.position;
            character.transform.localPosition = pos - new Vector3(0, 0.201f, 0);
            character.transform.localRotation = charRot;

            camera.transform.localPosition = pos;
            camera.transform.localRotation = camRot;

            cameraRotateMe.transform.localRotation = Quaternion.identity;
        }

        public void Activate() {
            gameObject.SetActive(true);
        }
		
        /// <summary>
        /// The object is disabled first, then all tweens are cleared, then each resetter runs in
        /// list order.
        /// </summary>
        public void Deactivate() {
            gameObject.SetActive(false);
			
            DOTween.Clear(false);
			
            for (int i = 0; i < resetters.Count; i++) {
                resetters[i].DoReset();
            }
        }
    }
}
