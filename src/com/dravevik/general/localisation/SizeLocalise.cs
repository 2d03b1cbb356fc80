/*
 * Sets the font size, and optionally the character and line spacing, on every TMP text under the
 * object for the current language. The first entry whose language equals the current one, or whose
 * group contains it, is applied, else the first entry. Original spacings are remembered per text,
 * so an entry with a flag off restores them. Runs in edit mode too.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using TMPro;

namespace com.dravevik.general.localisation
{
    [Serializable]
    public class LanguageTextSize
    {
        public string language;

        /// <summary>
        /// The font size is applied whenever the entry is chosen, whatever the spacing flags say.
        /// </summary>
        public float size = 10;

        public bool useCharDist;
        public float charDist;

        public bool useLineDist;
        public float lineDist;

        private string[] GetLanguages()
        {
            return AbstractLocalise._groups.Concat(I2.Loc.LocalizationManager.GetAllLanguages(true)).ToArray();
        }
    }

    /// <summary>
    /// Resizes text if it needs to, eg some languages have much longer words and need a smaller font size
    /// </summary>
    [ExecuteInEditMode]
    public class SizeLocalise : AbstractLocalise
    {
        public LanguageTextSize[] sizes;

        /// <summary>
        /// A one-shot multiplier for all entry sizes; DoScale applies it and then resets it to 1.
        /// </summary>
        public float scaler = 1;

        // Each text's own character and line spacing, read before an entry first changes it, so
        // an entry with a flag off puts it back.
        private Dictionary<TMP_Text, Vector2> _ownSpacing = new Dictionary<TMP_Text, Vector2>();

        private void DoScale()
        {
            // Example: scaler 0.5 turns sizes 40 and 30 into 20 and 15. Resetting to 1 keeps the
            // next call from scaling again.
            if (scaler != 1)
            {
                for (int i = 0; i < sizes.Length; i++)
                {
                    sizes[i].size = sizes[i].size * scaler;
                }

                scaler = 1;
            }
        }

        private void OnValidate()
        {
            if (sizes == null || sizes.Length == 0)
            {
                // Takes the font size of the first TMP text found, counting this object and
                // inactive children. All five entries start with that same size.
                float size = GetComponentsInChildren<TMP_Text>(true)[0].fontSize;
                sizes = new LanguageTextSize[]
                {
                    new LanguageTextSize { language = "English", size = size },
                    new LanguageTextSize { language = "French", size = size },
                    new LanguageTextSize { language = "German", size = size },
                    new LanguageTextSize { language = "Spanish", size = size },
                    new LanguageTextSize { language = "Portuguese (Brazil)", size = size },
                };
            }
        }

        /// <summary>
        /// Applies the same values to every TMP_Text below this object, inactive ones included. A
        /// spacing whose flag is off goes back to the text's own.
        /// </summary>
        protected void SetSize(LanguageTextSize size)
        {
            TMP_Text[] guis = GetComponentsInChildren<TMP_Text>(true);

            if (guis != null)
            {
                for (int i = 0; i < guis.Length; i++)
                {
                    guis[i].fontSize = size.size;
                    // TryAdd records only on the first visit, so later language changes never
                    // overwrite the originals with values already changed. Example: a text
                    // starting at character spacing 0 gets 5 from one entry, then returns to 0
                    // under an entry with useCharDist off.
                    _ownSpacing.TryAdd(guis[i], new Vector2(guis[i].characterSpacing, guis[i].lineSpacing));
                    if (size.useCharDist)
                    {
                        guis[i].characterSpacing = size.charDist;
                    }
                    else
                    {
                        guis[i].characterSpacing = _ownSpacing[guis[i]].x;
                    }
                    if (size.useLineDist)
                    {
                        guis[i].lineSpacing = size.lineDist;
                    }
                    else
                    {
                        guis[i].lineSpacing = _ownSpacing[guis[i]].y;
                    }
                }
            }
        }

        protected override void UpdateFromLanguage()
        {
            if (sizes == null || sizes.Length == 0)
            {
                return;
            }

            // Entry order decides ties: an exact or group match earlier in the array wins over a
            // later one.
            for (int i = 0; i < sizes.Length; i++)
            {
                if (I2.Loc.LocalizationManager.CurrentLanguage == sizes[i].language)
                {
                    SetSize(sizes[i]);
                    return;
                } 
                else if(IsLangInGroup(sizes[i].language))
                {
                    SetSize(sizes[i]);
                    return;
                }
            }

            SetSize(sizes[0]);
        }
    }
}
