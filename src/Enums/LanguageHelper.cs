/*
 * Maps the device's system language to a LanguageCode. Fourteen SystemLanguage values map
 * directly. Any other language falls through to the Android default locale's three-letter ISO
 * code, where Hindi and Malay are recognized. Everything else becomes English.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Enums
{
    public static class LanguageHelper
    {
        public static LanguageCode Convert(SystemLanguage lang)
        {
            switch (lang)
            {
                case SystemLanguage.English:
                    return LanguageCode.en;
                case SystemLanguage.Arabic:
                    return LanguageCode.ar;
                case SystemLanguage.French:
                    return LanguageCode.fr;
                case SystemLanguage.German:
                    return LanguageCode.de;
                case SystemLanguage.Indonesian:
                    return LanguageCode.id;
                case SystemLanguage.Italian:
                    return LanguageCode.it;
                case SystemLanguage.Japanese:
                    return LanguageCode.ja;
                case SystemLanguage.Korean:
                    return LanguageCode.ko;
                case SystemLanguage.Polish:
                    return LanguageCode.pl;
                case SystemLanguage.Portuguese:
                    return LanguageCode.pt;
                case SystemLanguage.Russian:
                    return LanguageCode.ru;
                case SystemLanguage.Spanish:
                    return LanguageCode.es;
                case SystemLanguage.Thai:
                    return LanguageCode.th;
                case SystemLanguage.Turkish:
                    return LanguageCode.tr;
            }

            // Reached only for languages not matched above; every such call queries the Java
            // locale again.
            switch (GetISO3Language())
            {
                case "hin":
                    return LanguageCode.hi;
                case "msa":
                    return LanguageCode.ms;
            }

            return LanguageCode.en;
        }

        private static string GetISO3Language()
        {
            // Any exception from the Java bridge, for example where no Android Java runtime
            // exists, returns a string that matches no case, so Convert falls back to English.
            try
            {
                AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale");
                AndroidJavaObject locale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
                return locale.Call<string>("getISO3Language");
            }
            catch (System.Exception)
            {
                return "Error";
            }
        }

        public static LanguageIsoEnum LastLanguage = LanguageIsoEnum.TUR;
        private static Dictionary<string, int> _map;
    }
}
