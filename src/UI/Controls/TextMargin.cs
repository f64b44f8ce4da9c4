/*
 * Switches one TextMeshPro label to the font for a language, enlarges it for some scripts, and
 * retranslates it when its object name is a localization key. The fonts are static, so they are
 * loaded from Resources once and shared by every instance. The label, its starting size and its
 * name are cached on the first Apply call.
 */
using Assets.Game.Enums;
using Assets.Game.Tools;
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace Assets.Game.UI.Controls
{
    public class TextMargin : MonoBehaviour
    {
        private static TextMeshProFont ArabicFont;
        private static TextMeshProFont ThaiFont;
        private static TextMeshProFont KoreanFont;
        private static TextMeshProFont JapanFont;
        private static TextMeshProFont MainFont;
        private static TextMeshProFont HindiFont;

        private float _fontSize;
        private TextMeshProUGUI _text;
        private string _name;

        public void Apply(LanguageCode lang)
        {
            if (this._text == null)
            {
                this._text = this.gameObject.GetComponent<TextMeshProUGUI>();
                // The base size is read only once, so repeated Apply calls do not stack margins: a
                // 30-point label becomes 40 for Arabic and returns to 30 for English.
                this._fontSize = this._text.fontSize;

                this._name = this.gameObject.name;
            }

            // Each font is reloaded only while it is still null, for example when Resources.Load
            // found nothing at that path.
            if (ArabicFont == null)
            {
                ArabicFont = Resources.Load<TextMeshProFont>("Fonts/Arabic");
            }

            if (ThaiFont == null)
            {
                ThaiFont = Resources.Load<TextMeshProFont>("Fonts/Thai");
            }

            if (KoreanFont == null)
            {
                KoreanFont = Resources.Load<TextMeshProFont>("Fonts/Korean");
            }

            if (JapanFont == null)
            {
                JapanFont = Resources.Load<TextMeshProFont>("Fonts/Japan");
            }

            if (MainFont == null)
            {
                MainFont = Resources.Load<TextMeshProFont>("Fonts/Main");
            }

            if (HindiFont == null)
            {
                HindiFont = Resources.Load<TextMeshProFont>("Fonts/Hindi");
            }

            float margin = 0;

            switch (lang)
            {
                // Arabic, Korean, Thai and Hindi gain 10 points and Japanese gains 5; every other
                // language uses the main font at its base size.
                case LanguageCode.ar:
                    margin = 10;
                    this._text.font = ArabicFont;
                    break;
                case LanguageCode.ko:
                    margin = 10;
                    this._text.font = KoreanFont;
                    break;
                case LanguageCode.ja:
                    margin = 5;
                    this._text.font = JapanFont;
                    break;
                case LanguageCode.th:
                    margin = 10;
                    this._text.font = ThaiFont;
                    break;
                case LanguageCode.hi:
                    margin = 10;
                    this._text.font = HindiFont;
                    break;
                default:
                    this._text.font = MainFont;
                    break;
            }

            this._text.fontSize = this._fontSize + margin;

            // Labels whose object name is not a key keep their current text.
            if (LanguageManager.Instance.HasKey(this._name))
            {
                this._text.text = TranslateHelper.GetTextValue(this._name);
            }
        }
    }
}
