/*
 * Sets a UI object's RectTransform sizeDelta for the current language. The first entry whose
 * language equals the current one, or whose group contains it, is applied, else the first entry.
 * On an object without a RectTransform, reads give zero and writes do nothing. Runs in edit mode
 * too.
 */
using UnityEngine;
using System.Linq;
using System;

namespace com.dravevik.general.localisation
{
    [Serializable]
    public class LanguageUISize
    {
        public string language;

        /// <summary>
        /// Stored as sizeDelta, which equals the rect's width and height only when its anchors meet
        /// at a point. With stretched anchors it is the amount added to the anchored area.
        /// </summary>
        public Vector2 size;

        private string[] GetLanguages()
        {
            return AbstractLocalise._groups.Concat(I2.Loc.LocalizationManager.GetAllLanguages(true)).ToArray();
        }
    }

    /// <summary>
    /// Resizes an image if it needs to, eg some languages have much longer words and need missing image box bigger
    /// </summary>
    [ExecuteInEditMode]
    public class UISizeLocalise : AbstractLocalise
    {
        public LanguageUISize[] sizes;

        private void SetPosToBottomLang()
        {
            if (sizes != null)
            {
                // Copies the current sizeDelta into the last entry.
                sizes[sizes.Length - 1].size = GetSize();
            }
        }

        private void OnValidate()
        {
            if (sizes == null || sizes.Length == 0)
            {
                // Five default languages, all starting at the object's present sizeDelta.
                sizes = new LanguageUISize[]
                {
                    new LanguageUISize { language = "English", size = GetSize() },
                    new LanguageUISize { language = "French", size = GetSize() },
                    new LanguageUISize { language = "German", size = GetSize() },
                    new LanguageUISize { language = "Spanish", size = GetSize() },
                    new LanguageUISize { language = "Portuguese (Brazil)", size = GetSize() },
                };
            }
        }

        protected override void UpdateFromLanguage()
        {
            if (sizes == null || sizes.Length == 0)
            {
                return;
            }

            // The first entry that matches exactly or by group wins, so place specific language
            // names before any group codes that cover them.
            for (int i = 0; i < sizes.Length; i++)
            {
                if (I2.Loc.LocalizationManager.CurrentLanguage == sizes[i].language)
                {
                    SetSize(sizes[i].size);
                    return;
                } 
                else if (IsLangInGroup(sizes[i].language))
                {
                    SetSize(sizes[i].size);
                    return;
                }
            }

            SetSize(sizes[0].size);
        }

        private Vector2 GetSize()
        {
            if (transform is RectTransform)
            {
                return (transform as RectTransform).sizeDelta;
            }
            else
            {
                return (Vector2.zero);
            }
        }

        private void SetSize(Vector2 size)
        {
            if (transform is RectTransform)
            {
                (transform as RectTransform).sizeDelta = size;
            }
        }
    }
}
