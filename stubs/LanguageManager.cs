// Stand-in for the localization library (SmartLocalization.LanguageManager): one key=value text file
// per language in Resources/Localization/<code>; a language without a file reads the English one.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private const string DefaultLanguage = "en";
        private static LanguageManager _instance;
        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LanguageManager();
                    _instance.ChangeLanguage(DefaultLanguage);
                }
                return _instance;
            }
        }

        /// <summary>
        /// The code passed to the last ChangeLanguage, even when it fell back to English.
        /// </summary>
        public string LoadedLanguage { get; private set; }

        public void ChangeLanguage(string languageCode)
        {
            TextAsset file = Resources.Load<TextAsset>("Localization/" + languageCode);
            if (file == null)
            {
                file = Resources.Load<TextAsset>("Localization/" + DefaultLanguage);
            }
            _texts = new Dictionary<string, string>();
            if (file != null)
            {
                foreach (var line in file.text.Split('\n'))
                {
                    int split = line.IndexOf('=');
                    if (split > 0)
                    {
                        _texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r').Replace("\\n", "\n");
                    }
                }
            }
            LoadedLanguage = languageCode;
        }

        public bool HasKey(string key)
        {
            return _texts.ContainsKey(key);
        }

        public string GetTextValue(string key)
        {
            string value;
            return _texts.TryGetValue(key, out value) ? value : null;
        }
    }
}
