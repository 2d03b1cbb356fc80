/*
 * Moves an object to a position chosen for the current language. Each LanguagePosition pairs a
 * language name or group code with a position. On each language update the first matching entry is
 * applied, falling back to the first entry. UI objects use their anchored position and other
 * objects their world position. Editor validation seeds a default list from the current position.
 */
using UnityEngine;
using System.Linq;
using System;

namespace com.dravevik.general.localisation
{
    [Serializable]
    public class LanguagePosition
    {
        public string language;

        public Vector3 pos;

        private string[] GetLanguages()
        {
            return AbstractLocalise._groups.Concat(I2.Loc.LocalizationManager.GetAllLanguages(true)).ToArray();
        }
    }

    /// <summary>
    /// Repositions an object if it needs to, eg some languages have much longer words and need things moved
    /// </summary>
	[ExecuteInEditMode]
    public class PosLocalise : AbstractLocalise
    {
        public LanguagePosition[] positions;

        /// <summary>
        /// Copies the object's current position into the last entry.
        /// </summary>
        private void SetPosToBottomLang()
        {
            if (positions != null)
            {
                positions[positions.Length - 1].pos = GetPos();
            }
        }

        private void OnValidate()
        {
            if (positions == null || positions.Length == 0)
            {
                // Seeds five languages, all at the current position, to be edited per language
                // afterwards.
                positions = new LanguagePosition[]
                {
                    new LanguagePosition { language = "English", pos = GetPos() },
                    new LanguagePosition { language = "French", pos = GetPos() },
                    new LanguagePosition { language = "German", pos = GetPos() },
                    new LanguagePosition { language = "Spanish", pos = GetPos() },
                    new LanguagePosition { language = "Portuguese (Brazil)", pos = GetPos() },
                };
            }
        }

        protected override void UpdateFromLanguage()
        {
            if (positions == null || positions.Length == 0)
            {
                return;
            }

            // Order matters: the first entry that matches exactly or by group wins. Example: with
            // current language "German" and entries English, French, German, the third entry is
            // applied. If none match, entry 0 is applied.
            for (int i = 0; i < positions.Length; i++)
            {
                if (I2.Loc.LocalizationManager.CurrentLanguage == positions[i].language)
                {
                    SetPos(positions[i].pos);
                    return;
                } else if (IsLangInGroup(positions[i].language))
                {
                    SetPos(positions[i].pos);
                    return;
                }
            }

            SetPos(positions[0].pos);
        }

        private Vector3 GetPos()
        {
            if (transform is RectTransform)
            {
                // The anchored position is relative to the anchors, so for UI objects the entries
                // store layout-relative values.
                return (transform as RectTransform).anchoredPosition3D;
            }
            else
            {
                return (transform.position);
            }
        }

        private void SetPos(Vector3 pos)
        {
            if (transform is RectTransform)
            {
                (transform as RectTransform).anchoredPosition3D = pos;
            }
            else
            {
                transform.position = pos;
            }
        }
    }
}
