/*
 * Sets a SpriteRenderer's draw size for the current language; Unity applies this size when the
 * renderer is in sliced or tiled draw mode. The first entry whose language equals the current one,
 * or whose group contains it, wins, else the first entry. Editor validation seeds five entries
 * from the current size. Runs in edit mode too.
 */
using UnityEngine;
using System.Linq;
using System;

namespace com.dravevik.general.localisation
{
    [Serializable]
    public class LanguageSpriteSize
    {
        public string language;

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
    public class SpriteSizeLocalise : AbstractLocalise
    {
        public LanguageSpriteSize[] sizes;

        /// <summary>
        /// Fetched lazily by GetSize and SetSize, so it works whichever of them runs first.
        /// </summary>
        private SpriteRenderer _spriteRenderer;

        private void SetPosToBottomLang()
        {
            if (sizes != null)
            {
                // Copies the renderer's current size into the last entry.
                sizes[sizes.Length - 1].size = GetSize();
            }
        }

        private void OnValidate()
        {
            if (sizes == null || sizes.Length == 0)
            {
                // Without a SpriteRenderer these entries all start at zero, since GetSize then
                // returns zero.
                sizes = new LanguageSpriteSize[]
                {
                    new LanguageSpriteSize { language = "English", size = GetSize() },
                    new LanguageSpriteSize { language = "French", size = GetSize() },
                    new LanguageSpriteSize { language = "German", size = GetSize() },
                    new LanguageSpriteSize { language = "Spanish", size = GetSize() },
                    new LanguageSpriteSize { language = "Portuguese (Brazil)", size = GetSize() },
                };
            }
        }

        protected override void UpdateFromLanguage()
        {
            if (sizes == null || sizes.Length == 0)
            {
                return;
            }

            // Example: with the language "Japanese" and entries English then "JP KO CN TW", the
            // second entry matches by group.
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
            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }

            if (_spriteRenderer != null)
            {
                return _spriteRenderer.size;
            }
            else
            {
                return Vector2.zero;
            }
        }

        private void SetSize(Vector2 size)
        {
            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }

            // Without a renderer, the chosen size is dropped.
            if (_spriteRenderer != null)
            {
                _spriteRenderer.size = size;
            }
        }
    }
}
