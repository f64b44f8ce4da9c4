using Assets.Game.Enums;
using Assets.Game.UI.Controls;
using SmartLocalization;
using UnityEngine;

namespace Assets.Game.Tools
{
    /// <summary>
    /// Texts in the saved language; the language file is loaded whenever the saved language differs
    /// from the loaded one.
    /// </summary>
    public static class TranslateHelper
    {
        private static LanguageCode LoadLanguage()
        {
            LanguageCode language = GamePrefs.GetLanguage();
            if (LanguageManager.Instance.LoadedLanguage != language.ToString())
            {
                LanguageManager.Instance.ChangeLanguage(language.ToString());
            }
            return language;
        }

        /// <summary>
        /// A missing key reads as the key itself.
        /// </summary>
        public static string GetTextValue(string key)
        {
            LoadLanguage();
            return LanguageManager.Instance.HasKey(key) ? LanguageManager.Instance.GetTextValue(key) : key;
        }

        public static void Translate(GameObject root, bool includeInactive)
        {
            LanguageCode language = LoadLanguage();
            foreach (TextMargin margin in root.GetComponentsInChildren<TextMargin>(includeInactive))
            {
                margin.Apply(language);
            }
        }

        public static void ChangeLanguage(LanguageCode language)
        {
            GamePrefs.SetLanguage(language);
            LoadLanguage();
        }
    }
}
