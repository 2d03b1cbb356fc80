/*
 * Inspector front end for TextMeshProWiper: Setup copies the serialized settings into a fresh
 * wiper and, when no texts are listed, collects every TMP_Text under this object. Update renders
 * at the current time and then advances it by the frame delta until the wiper reports completion.
 * OnValidate keeps edited values in range and, with showPreview, renders the wipe at the
 * inspector's time in the editor.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace com.dravevik.general.text
{
	public class TextMeshProWiperScript : MonoBehaviour 
	{
        #region Public Members
        public List<TMP_Text> texts;
        public float angle;
        public bool resetOnEnable;
        public float time;
        public bool showPreview;
        public float wipeSpeed = 2;
        public float alphaFadeWidth = 1;
        public Vector2 startPoint = new Vector2(-18, 0);
        #endregion

        #region Private Members
        TextMeshProWiper _wiper;
        #endregion

        private void Start()
        {
            Setup();
        }

        private void OnEnable()
        {
            // Time and the wiper are reset, so a finished wipe plays again.
            if(resetOnEnable)
            {
                time = 0;
                Setup();
            }
        }

        private void Setup()
        {
            // completeRadius is not copied, so the wiper's own default of 30 applies.
            _wiper = new TextMeshProWiper();
            _wiper.wipeSpeed = wipeSpeed;
            _wiper.alphaFadeWidth = alphaFadeWidth;
            _wiper.startPoint = startPoint;
            _wiper.angle = angle;
            if (texts == null || texts.Count == 0)
            {
                TMP_Text[] t = GetComponentsInChildren<TMP_Text>();
                texts = new List<TMP_Text>(t);
            }
        }

        private void Update()
        {
            if (!_wiper.isComplete)
            {
                _wiper.Render(time, texts);
                // Advancing after rendering makes the first frame draw the line at startPoint,
                // time 0.
                time += Time.deltaTime;
            }
        }

        private void OnValidate()
        {
            // The floor keeps alphaFadeWidth, which the wiper divides by, above zero.
            if(alphaFadeWidth < 0.0001f)
            {
                alphaFadeWidth = 0.0001f;
            }
            if(wipeSpeed < 0.01f)
            {
                wipeSpeed = 0.01f;
            }
            // Wraps angle into the range -180 to 180; for example 270 becomes -90 and -200 becomes
            // 160.
            while(angle > 180)
            {
                angle -= 360;
            }
            while(angle < -180)
            {
                angle += 360;
            }
            if (showPreview)
            {
                if(_wiper == null)
                {
                    Setup();
                }
                _wiper.wipeSpeed = wipeSpeed;
                _wiper.alphaFadeWidth = alphaFadeWidth;
                _wiper.startPoint = startPoint;
                _wiper.angle = angle;
                _wiper.Render(time, texts);
            }
        }
    }
}
