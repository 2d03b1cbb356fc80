/*
 * Drives a TextMeshProTyper on this GameObject's TMP_Text: Start builds and resets the typer, each
 * frame feeds it the elapsed time until it reports completion, and OnEnable can restart the
 * reveal.
 */
using UnityEngine;
using TMPro;
using com.dravevik.general.utils;

namespace com.dravevik.general.text
{
	public class TextMeshProTyperScript : MonoBehaviour 
	{
        #region Public Members
        public float frameRate = 60;
        /// <summary>
        /// The amount of characters revealed per frame.
        /// </summary>
        public float revealRate = 50;
        public float alphaRate = 25;
        public bool isRandomOrder;
        public bool resetOnEnable;
        #endregion

        #region Protected Members
        protected TMP_Text _text;
        protected TextMeshProTyper _typer;
        #endregion

        #region Private Members
        float _time = 0;
        #endregion

        private void Start()
        {
            _text = GetComponent<TMP_Text>();
            _typer = new TextMeshProTyper(isRandomOrder);
            _typer.revealRate = revealRate;
            _typer.alphaRate = alphaRate;
            // The typer's per-character arrays get a fixed 300 slots, whatever the text length.
            _typer.Reset(_text, 300);
        }

        private void Update()
        {
            if (!_typer.isComplete)
            {
                // Time is advanced after the call, so the first frame passes 0, which the typer
                // treats as starting a new character.
                _typer.Update(_time, _text);
                _time += Time.deltaTime;
            }
        }

        private void OnEnable()
        {
            // Unity runs OnEnable before Start on first activation, while _typer is still null, so
            // only later re-enables reset.
            if (resetOnEnable && _typer != null)
            {
                _typer.Reset(_text, 300);
                _time = 0;
            }
        }
    }
}
