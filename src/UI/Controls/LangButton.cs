/*
 * A language button. A click switches the translation language, tells FrameCanvasSystem to refresh
 * and closes the current frame. RefreshSelected restyles the button's image and text to show
 * whether it is the selected one.
 */
using Assets.Game.Enums;
using Assets.Game.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Game.UI.Frames;

namespace Assets.Game.UI.Controls
{
    public class LangButton : MonoBehaviour
    {
        public LanguageCode Lang;
        Image _buttonImg;
        TextMeshProUGUI _buttonText;
        public void OnLanguageClick()
        {
            TranslateHelper.ChangeLanguage(Lang);
            FrameCanvasSystem.Instanse.OnLanguageChanged();
            // The language changes and the refresh happens before the close.
            FrameCanvasSystem.Instanse.OnCloseButton();
        }

        public void RefreshSelected(Sprite buttonSprite, Color textColor)
        {
            if (_buttonImg == null)
                _buttonImg = gameObject.transform.FindChild("ButtonImage").GetComponent<Image>();

            if (_buttonText == null)
                _buttonText = gameObject.transform.FindChild("Text").GetComponent<TextMeshProUGUI>();

            _buttonImg.sprite = buttonSprite;
            _buttonText.color = textColor;
        }
    }
}
