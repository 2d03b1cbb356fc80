/*
 * Sets a TMP text from a localisation ID through SetLocalisedText on awake, on start and on each
 * enable, without listening for language changes. In the editor it flags IDs whose translation
 * comes back empty.
 */
using TMPro;
using UnityEngine;

namespace com.dravevik.general.localisation
{

    /// <summary>
    /// inspector component for text that needs manual localisation (I2 doesn't do it)
    /// </summary>
    public class ManualLocalise : MonoBehaviour
    {
        public string locID;
        public TargetTextAlignment alignment;
        public bool toUpper;

        private TMP_Text _textfield;

        [HideInInspector]
        public bool _isLocIDInvalid;

        private void OnValidate()
        {
            string translation = I2.Loc.LocalizationManager.GetTranslation(locID, true, 0, true, false, null, null, true);
            _isLocIDInvalid = string.IsNullOrEmpty(translation);
        }

        private void Awake()
        {
            // The field is cached here because OnEnable runs after Awake. With no TMP_Text on the
            // object, DoSetText does nothing.
            _textfield = GetComponent<TMP_Text>();

            DoSetText();
        }

        private void Start()
        {
            DoSetText();
        }

        private void OnEnable()
        {
            DoSetText();
        }

        private void DoSetText()
        {
            if (_textfield != null)
            {
                SetLocalisedText.Set(_textfield, locID, alignment, toUpper);
            }
        }
    }
}
