/*
 * Base for components that restyle themselves for the current I2 language. A subclass supplies
 * UpdateFromLanguage, which runs on enable, on start and on each localize event while the
 * component is enabled. IsLangInGroup lets subclasses match a group code as well as an exact
 * language name.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

namespace com.dravevik.general.localisation
{
    public abstract class AbstractLocalise : MonoBehaviour
    {
        /// <summary>
        /// These are the group codes IsLangInGroup accepts. Its switch goes by index, so reordering
        /// or inserting entries changes which languages each code means.
        /// </summary>
        public static readonly List<string> _groups = new List<string>(new string[] { "EN", "FR DE IT ES NL PR ", "JP KO CN TW", "TR RU" });

        protected abstract void UpdateFromLanguage();

        private void Start()
        {
            UpdateFromLanguage();
        }

        private void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += HandleOnLocalize;

            UpdateFromLanguage();
        }

        private void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= HandleOnLocalize;
        }

        private void HandleOnLocalize()
        {
            UpdateFromLanguage();
        }

        public static bool IsLangInGroup(string group)
        {
            // The argument must equal an entry exactly, so a language name such as "French" gives
            // false here. Example: "TR RU" while the language is "Russian" gives true.
            var index = _groups.IndexOf(group);
            var currentLang = LocalizationManager.CurrentLanguage;

            if (index >= 0)
            {
                switch (index)
                {
                    case 0:
                        return currentLang.Contains("English");
                    case 1:
                        return currentLang.Contains("French") || currentLang.Contains("German") || currentLang.Contains("Italian") || currentLang.Contains("Spanish") || currentLang.Contains("Portuguese") || currentLang.Contains("Dutch");
                    case 2:
                        return currentLang.Contains("Japanese") || currentLang.Contains("Korean") || currentLang.Contains("Chinese");
                    case 3:
                        return currentLang.Contains("Turkish") || currentLang.Contains("Russian");
                }
            }

            return false;
        }
    }
}
