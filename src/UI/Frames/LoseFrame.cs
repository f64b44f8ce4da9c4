/*
 * Lose screen. Each show sets the level text to the Menu_EndLevel translation plus the one-based
 * level, shows the free-bomb button only when a video is available, and plays the loss sound.
 * Buttons are matched by Name without calling the base handler, so only free bombs and replay are
 * handled.
 */
using Assets.Game.Helpers;
using Assets.Game.Tools;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames.Base;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Game.Enums;

namespace Assets.Game.UI.Frames
{
    public class LoseFrame : FrameBase
    {
        private TextMeshProUGUI _levelText;
        private GameObject _freeBombsButton;

        public override void OnRefresh()
        {
            if (this._levelText == null)
            {
                this._levelText = gameObject.transform.FindChild("LevelText").GetComponent<TextMeshProUGUI>();
            }

            if (this._freeBombsButton == null)
            {
                this._freeBombsButton = gameObject.transform.FindChild("FreeBombButton").gameObject;
            }

            this._levelText.text = TranslateHelper.GetTextValue("Menu_EndLevel") + " " + (GamePrefs.SelectedLevel + 1);
            this._freeBombsButton.SetActive(AdHelper.HasVideo());

            AudioHelper.PlaySound(SoundType.Loss);
        }

        public override void OnButtonClick(ButtonBehaviour button)
        {
            switch (button.Name)
            {
                case "FreeBombButton":
                    // The free-bomb click only shows a Chartboost video; nothing further follows
                    // either way.
                    if (AdHelper.ShowChartboostVideo())
                    {
                        return;
                    }
                    break;

                case "ReplayButton":
                    // Replay restarts with false, whereas picking a level in LevelsFrame passes
                    // true.
                    BallContainer.Instanse.BeginGame(false);
                    break;
            }
        }
    }
}
