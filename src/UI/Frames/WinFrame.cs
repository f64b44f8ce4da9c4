/*
 * Runs the level-complete screen. OnRefresh passes the PointBar star count to SetStars. SetStars
 * caches the button and text components, sets both buttons to their inactive look and fills in the
 * level label. On the first refresh after IsBegin is set, it also adds the score, records the win
 * and plays the star effect; later refreshes only refresh the star text. RefreshColors then
 * highlights Next for three stars and Replay otherwise. Button clicks advance to the next level,
 * replay the level, or open the store page.
 */
using Assets.Game.Tools;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames.Base;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.UI.Frames
{
    public class WinFrame : FrameBase
    {
        private const string ReplayButton = "ReplayButton";
        private const string NextButton = "NextButton";
        private const int StarDelayMs = 600;

        /// <summary>
        /// A static one-shot flag: while true, the next SetStars records the result. It is then
        /// cleared, so reopening the frame does not add the score twice.
        /// </summary>
        public static bool IsBegin;

        private TextMeshProUGUI _levelText;
        private TextMeshProUGUI _replayButtonText;
        private TextMeshProUGUI _playButtonText;
        private Image _replayButtonImage;
        private Image _playButtonImage;

        /// <summary>
        /// Star count from the last SetStars. It decides which button RefreshColors highlights.
        /// </summary>
        private byte _starsCount;
        private DateTime _prevStarTime;

        public Color ActiveColor;
        public Color NotActiveColor;

        public Color ActiveTextColor;
        public Color NotActiveTextColor;

        public Sprite ActiveButtonSprite;
        public Sprite NotActiveButtonSprite;

        public StarsBlinkEffect StarEffect;

        public override void OnRefresh()
        {
            SetStars(BallContainer.Instanse.PointBar.StarCount);
        }

        /// <summary>
        /// Depends on the component references cached by SetStars, so it must not run before the
        /// first refresh. For example, 3 stars makes Next active, and 2 stars makes Replay active.
        /// </summary>
        public void RefreshColors()
        {
            if (_starsCount == 3)
            {
                _playButtonImage.sprite = ActiveButtonSprite;
                _playButtonText.color = ActiveTextColor;

                _replayButtonImage.sprite = NotActiveButtonSprite;
                _replayButtonText.color = NotActiveTextColor;
            }
            else
            {
                _playButtonImage.sprite = NotActiveButtonSprite;
                _playButtonText.color = NotActiveTextColor;

                _replayButtonImage.sprite = ActiveButtonSprite;
                _replayButtonText.color = ActiveTextColor;
            }
        }

        private void SetStars(byte starCount)
        {
            // Each component is looked up by hierarchy path once and then cached.
            if(_playButtonImage == null)
            {
                _playButtonImage = gameObject.transform.FindChild("NextButton/ButtonImage").GetComponent<Image>();
            }

            if (_playButtonText == null)
            {
                _playButtonText = gameObject.transform.FindChild("NextButton/Menu_Next").GetComponent<TextMeshProUGUI>();
            }

            if (_replayButtonImage == null)
            {
                _replayButtonImage = gameObject.transform.FindChild("ReplayButton/ButtonImage").GetComponent<Image>();
            }

            if (_replayButtonText == null)
            {
                _replayButtonText = gameObject.transform.FindChild("ReplayButton/Menu_Replay").GetComponent<TextMeshProUGUI>();
            }

            if (_levelText == null)
            {
                _levelText = gameObject.transform.FindChild("LevelText").GetComponent<TextMeshProUGUI>();
            }

            // Both buttons start with the inactive sprite and color. Only RefreshColors switches
            // one of them to the active look.
            _playButtonImage.sprite = NotActiveButtonSprite;
            _playButtonText.color = NotActiveTextColor;

            _replayButtonImage.sprite = NotActiveButtonSprite;
            _replayButtonText.color = NotActiveTextColor;

            _prevStarTime = DateTime.Now.AddMilliseconds(200);
            _starsCount = starCount;

            // The level number is shown one-based, the same way as on the start menu.
            _levelText.text = TranslateHelper.GetTextValue("Menu_EndLevel") + " " + (GamePrefs.SelectedLevel + 1);

            if (IsBegin == true)
            {
                // Runs only once per IsBegin. The round's score is added to the running total, and
                // OnWinGame receives the zero-based level and its star count.
                GamePrefs.CurrentScore += BallContainer.Instanse.PointBar.Score;
                GamePrefs.OnWinGame(GamePrefs.SelectedLevel, _starsCount);

                StarEffect.Show(_starsCount);
                IsBegin = false;
            }
            else
            {
                // The frame was reopened without a new win, so only the star text is refreshed and
                // no progress changes.
                StarEffect.RefreshStarText();
            }
        }

        public override void OnButtonClick(ButtonBehaviour button)
        {
            switch (button.Name)
            {
                case NextButton:
                    // The level is advanced before BeginGame, so the new game starts on the next
                    // level.
                    GamePrefs.MoveNextLevel();
                    BallContainer.Instanse.BeginGame(false);
                    break;

                case ReplayButton:
                    // BeginGame(true) is used for a replay, while the start menu and Next pass
                    // false.
                    BallContainer.Instanse.BeginGame(true);
                    break;

                case "RateUsButton":
                    RateUs();
                    break;

            }
        }

        /// <summary>
        /// Opens the store app link first. If OpenURL throws, it tries the web store page. It
        /// returns false only when both calls throw.
        /// </summary>
        private bool RateUs()
        {
            try
            {
                Application.OpenURL("market://details?id=com.weltelin.neonballs");
                return true;
            }
            catch
            {
                try
                {
                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.weltelin.neonballs");
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
