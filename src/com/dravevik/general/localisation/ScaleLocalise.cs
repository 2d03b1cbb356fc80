/*
 * Sets an object's local scale for the current language. The first scale entry whose language
 * equals the current one, or whose group contains it, is applied, else the first entry. Unlike the
 * position and size variants, it does not run in edit mode.
 */
using UnityEngine;
using System.Linq;
using System;

namespace com.dravevik.general.localisation
{
    [Serializable]
    public class LanguageScale
    {
        public string language;

        public Vector3 scale = Vector3.one;

        private string[] GetLanguages()
        {
            return AbstractLocalise._groups.Concat(I2.Loc.LocalizationManager.GetAllLanguages(true)).ToArray();
        }
    }

    /// <summary>
    /// Rescales an object if it needs to, eg some languages have much longer words and need things bigger or smaller
    /// </summary>
    public class ScaleLocalise : AbstractLocalise
    {
        public LanguageScale[] scales;

        /// <summary>
        /// Copies the current local scale into the last entry.
        /// </summary>
        private void SetScaleToBottomLang()
        {
            if (scales != null)
            {
                scales[scales.Length - 1].scale = GetScale();
            }
        }

        private void OnValidate()
        {
            if (scales == null || scales.Length == 0)
            {
                // The default is a single entry for the "EN" group holding the current scale, so
                // every other language falls back to that same entry.
                scales = new LanguageScale[]
                {
                    new LanguageScale { language = "EN", },
                };
                scales[0].scale = GetScale();
            }
        }

        protected override void UpdateFromLanguage()
        {
            if (scales == null || scales.Length == 0)
            {
                return;
            }

            // Example: with entries "EN" and "TR RU" and the language Turkish, the first entry
            // fails both tests and the second matches by group.
            for (int i = 0; i < scales.Length; i++)
            {
                if (I2.Loc.LocalizationManager.CurrentLanguage == scales[i].language)
                {
                    SetScale(scales[i].scale);
                    return;
                } 
                else if (IsLangInGroup(scales[i].language))
                {
                    SetScale(scales[i].scale);
                    return;
                }
            }

            SetScale(scales[0].scale);
        }

        private Vector3 GetScale()
        {
            return transform.localScale;
        }

        private void SetScale(Vector3 pos)
        {
            transform.localScale = pos;
        }
    }
}
