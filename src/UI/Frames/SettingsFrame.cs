/*
 * Settings screen. Sliders set the sound and music volumes through AudioHelper; each is mirrored
 * in a fill image and saved on change. Left and Right cycle through the languages with
 * wrap-around, after which every frame's text and the language label are refreshed. LangButton
 * opens the language list, and BackButton and Escape close the frame.
 */
using Assets.Game.Enums;
using Assets.Game.Helpers;
using Assets.Game.Tools;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames.Base;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.UI.Frames
{
    public class SettingsFrame : FrameBase
    {
        private Slider _soundSlider;
        private Slider _musicSlider;
        private Image _soundValueImage;
        private Image _musicValueImage;
        private TextMeshProUGUI _langDescription;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                FrameCanvasSystem.Instanse.OnCloseButton();
            }
        }

        public override void OnRefresh()
        {
            if (this._soundSlider == null)
            {
                this._soundSlider = gameObject.transform.FindChild("SoundSlider").GetComponent<Slider>();
            }

            if (this._musicSlider == null)
            {
                this._musicSlider = gameObject.transform.FindChild("MusicSlider").GetComponent<Slider>();
            }

            if (this._soundValueImage == null)
            {
                this._soundValueImage = gameObject.transform.FindChild("SoundSlider/FillImage").GetComponent<Image>();
            }

            if (this._musicValueImage == null)
            {
                this._musicValueImage = gameObject.transform.FindChild("MusicSlider/FillImage").GetComponent<Image>();
            }

            if (this._langDescription == null)
            {
                this._langDescription = gameObject.transform.FindChild("LangDescription").GetComponent<TextMeshProUGUI>();
            }

            this._soundSlider.value = AudioHelper.SoundVolume;
            this._musicSlider.value = AudioHelper.MusicVolume;
            // On each show the sliders and fill images are set from the stored volumes, so each
            // fill starts in step with its slider.
            this._soundValueImage.fillAmount = this._soundSlider.value;
            this._musicValueImage.fillAmount = this._musicSlider.value;
            this.OnLanguageChanged();
        }

        public override void OnButtonClick(ButtonBehaviour button)
        {
            base.OnButtonClick(button);
            switch (button.name)
            {
                case "LangButton":
                    FrameCanvasSystem.Instanse.ShowLanguageForm();
                    break;

                case "LeftButton":
                    // Left and Right step the stored LanguageCode's numeric value by one, and
                    // ChangeLanguage wraps the result.
                    this.ChangeLanguage((int)GamePrefs.GetLanguage() - 1);

                    break;

                case "RightButton":
                    this.ChangeLanguage((int)GamePrefs.GetLanguage() + 1);
                    break;
            }
        }

        private void ChangeLanguage(int nextLanguage)
        {
            // Wraps both ways: -1 becomes LastLanguage, and one past LastLanguage becomes 0, which
            // assumes the codes run contiguously from 0.
            if (nextLanguage < 0)
            {
                nextLanguage = (int)LanguageHelper.LastLanguage;
            }
            else if (nextLanguage > (int)LanguageHelper.LastLanguage)
            {
                nextLanguage = 0;
            }

            TranslateHelper.ChangeLanguage((LanguageCode)nextLanguage);
            // All frames are retranslated before this frame's own label is updated.
            FrameCanvasSystem.Instanse.OnLanguageChanged();
            this.OnLanguageChanged();
        }

        private void OnLanguageChanged()
        {
            // The label casts the stored LanguageCode to LanguageIsoEnum by number, so both enums
            // must list the languages in the same order.
            this._langDescription.text = ((LanguageIsoEnum)GamePrefs.GetLanguage()).ToString();
        }

        public void OnSoundValueChanged()
        {
            // Copies the slider value into AudioHelper and the fill image, then saves and applies
            // both volumes.
            AudioHelper.SoundVolume = this._soundSlider.value;
            this._soundValueImage.fillAmount = this._soundSlider.value;
            AudioHelper.SaveAndRefreshVolumes();
        }

        public void OnMusicValueChanged()
        {
            AudioHelper.MusicVolume = this._musicSlider.value;
            this._musicValueImage.fillAmount = this._musicSlider.value;
            AudioHelper.SaveAndRefreshVolumes();
        }
    }
}
