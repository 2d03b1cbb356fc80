/*
 * Reveals TMP text with a moving straight edge: a line perpendicular to the direction given by
 * angle travels from startPoint at wipeSpeed units per second, and each character's alpha grows
 * with its distance on the passed side of that line, reaching 1 after alphaFadeWidth units. Render
 * computes the line once per call into fields that the per-character callbacks read; once the
 * line's point lies beyond completeRadius from the origin, each text is set fully opaque.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using com.dravevik.general.utils;

namespace com.dravevik.general.text
{
    public class TextMeshProWiper
    {
        #region Public Properties
        public float angle;
        public float wipeSpeed = 2;
        public float alphaFadeWidth = 1;
        public Vector2 startPoint = new Vector2(-18, 0);
        public float completeRadius = 30;
        public bool isComplete { get { return _isComplete; } }
        #endregion

        #region Private Members
        Vector2 _lineVector;
        float _lineVectorMagnitude;
        float _distCalcTopPart2;
        Camera _mainCam;
        bool _isComplete;
        #endregion

        public void Render(float time, TMP_Text text)
        {
            List<TMP_Text> texts = new List<TMP_Text>();
            texts.Add(text);
            Render(time, texts);
        }

        public void Render(float time, List<TMP_Text> texts)
        {
            if(alphaFadeWidth < 0.0001f)
            {
                alphaFadeWidth = 0.0001f;
            }
            // angle 0 gives dir (1,0); because the angle is negated, positive angles turn the
            // direction clockwise, e.g. 90 gives (0,-1).
            var dir = Quaternion.Euler(0, 0, -angle) * Vector3.right;
            Vector2 currentPos = startPoint + (Vector2)dir * wipeSpeed * time;
            Vector2 p_2 = currentPos + new Vector2(dir.y, -dir.x);
            _lineVector = p_2 - currentPos;
            _lineVectorMagnitude = _lineVector.magnitude;
            // Example with startPoint (-18,0), angle 0, speed 2, time 3: currentPos (-12,0), p_2
            // (-12,-1), lineVector (0,-1), this term -12, so DistFromLine computes -x-12.
            _distCalcTopPart2 = p_2.x * currentPos.y - p_2.y * currentPos.x;
            _isComplete = currentPos.sqrMagnitude > completeRadius * completeRadius;
            _mainCam = Camera.main;
            for (int i = 0; i < texts.Count; i++)
            {
                var text = texts[i];
                if(_isComplete)
                {
                    text.alpha = 1;
                }
                else
                {
                    // UGUI text positions are treated as screen coordinates and mapped to world
                    // space through Camera.main first.
                    if (text is TextMeshProUGUI)
                    {
                        TextMeshProUtils.SetCharacterAlphasFromPosition(text, ScreenPosToAlpha);
                    }
                    else
                    {
                        TextMeshProUtils.SetCharacterAlphasFromPosition(text, WorldPosToAlpha);
                    }
                }
            }
        }

        private float WorldPosToAlpha(Vector3 pos)
        {
            return Mathf.Clamp(DistFromLine(pos, _lineVector, _lineVectorMagnitude, _distCalcTopPart2) / alphaFadeWidth, 0, 1);
        }

        private float ScreenPosToAlpha(Vector3 pos)
        {
            return WorldPosToAlpha(_mainCam.ScreenToWorldPoint(pos));
        }

        private float DistFromLine(Vector2 pos, Vector2 lineVector, float lineVectorMagnitude, float distCalcTopPart2)
        {
            float signedDist = lineVector.y * pos.x - lineVector.x * pos.y + distCalcTopPart2;
            float result = Mathf.Abs(signedDist) / lineVectorMagnitude;
            if (signedDist < 0f)
            {
                // Points the line has not reached yet get a huge negative value, so the clamp
                // yields alpha 0; in the example x=-12.5 gives alpha 0.5 and x=-10 gives 0.
                result = -99999999f;
            }
            return result;
        }
    }
}
