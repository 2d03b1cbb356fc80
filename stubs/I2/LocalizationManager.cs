// Stand-in for the I2 Localization library (I2.Loc): languages and a term table the host supplies.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static readonly List<string> languages = new List<string>();
        static Dictionary<string, Dictionary<string, string>> terms = new Dictionary<string, Dictionary<string, string>>();
        static string current = "";
        static readonly string[] rtlLanguages = { "Arabic", "Hebrew", "Persian", "Urdu" };

        public static event Action OnLocalizeEvent;

        // Setting a different language localises everything at once.
        public static string CurrentLanguage
        {
            get => current;
            set
            {
                value = value ?? "";
                if (value == current) return;
                current = value;
                LocalizeAll(true);
            }
        }

        public static bool IsRight2Left => IsRTL(current);

        static bool IsRTL(string language)
        {
            foreach (var l in rtlLanguages)
                if (!string.IsNullOrEmpty(language) && language.StartsWith(l, StringComparison.Ordinal)) return true;
            return false;
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true) => new List<string>(languages);

        public static void LocalizeAll(bool Force = false)
        {
            OnLocalizeEvent?.Invoke();
        }

        // Empty when the term or its text in the language is missing. The text is returned as stored
        // (no right-to-left shaping: callers reverse it with I2Utils.ReverseText).
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0,
            bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null,
            string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            string lang = overrideLanguage ?? current;
            if (Term != null && terms.TryGetValue(Term, out var byLang) && byLang != null &&
                lang != null && byLang.TryGetValue(lang, out var text) && text != null)
                return text;
            return string.Empty;
        }

        // Host calls.
        public static void SetTerms(Dictionary<string, Dictionary<string, string>> termToLanguageToText)
        {
            terms = termToLanguageToText ?? new Dictionary<string, Dictionary<string, string>>();
        }

        // The first name is the default and becomes the current language.
        public static void SetLanguages(params string[] names)
        {
            languages.Clear();
            if (names != null) languages.AddRange(names);
            CurrentLanguage = languages.Count > 0 ? languages[0] : "";
        }

        public static void Reset()
        {
            OnLocalizeEvent = null;
            languages.Clear();
            terms = new Dictionary<string, Dictionary<string, string>>();
            current = "";
        }
    }

    public static class I2Utils
    {
        // Reverses the characters of each line, keeping the order of the lines.
        public static string ReverseText(string source)
        {
            if (string.IsNullOrEmpty(source)) return source;
            var lines = source.Split('\n');
            var sb = new StringBuilder(source.Length);
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) sb.Append('\n');
                var chars = lines[i].ToCharArray();
                Array.Reverse(chars);
                sb.Append(chars);
            }
            return sb.ToString();
        }
    }
}
