/*
 * In-game frame. It saves the running game when the app pauses or quits, and turns Escape into
 * save, end game and return to splash. It also exposes actions for bombs, electro balls,
 * cancelling a special and the boom button. Instanse is set in OnRefresh, so it is valid only
 * after the frame has first been shown.
 */
using Assets.Game.Queue;
using Assets.Game.Tools;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames.Base;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Game.Machines;
using System;
using Assets.Game.Contracts;
using Assets.Game.Enums;

namespace Assets.Game.UI.Frames
{
    public class GameFrame : FrameBase
    {
        public static GameFrame Instanse;
        BoomButton _boomButton;
        TextMeshProUGUI _levelText;
        GameObject _cancelButton;

        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                // Unity passes true when the app is paused, so the game is saved only on the way
                // into pause.
                this.SaveGame();
            }
        }

        private void OnApplicationQuit()
        {
            this.SaveGame();
        }

        private void SaveGame()
        {
            // Saves only while a game is running; any exception is logged and swallowed so that
            // pause or quit carries on.
            try
            {
                if (BallContainer.Instanse != null && BallContainer.Instanse.IsGameBegin)
                {
                    GamePrefs.SaveGame(BallContainer.Instanse.Serialize());
                }
            }
            catch(Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        private void Update()
        {
            // GetKeyDown is true only in the frame the key goes down, so a held key acts once.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape is ignored while the camera position is changing.
                if (BallContainer.Instanse.IsCameraPositionChange())
                {
                    return;
                }

                // The save comes before IsGameBegin is cleared, because a later pause or quit
                // saves only while that flag is true.
                GamePrefs.SaveGame(BallContainer.Instanse.Serialize());
                BallContainer.Instanse.OnGameEnd();
                BallContainer.Instanse.IsGameBegin = false;
                FrameCanvasSystem.Instanse.ShowSplash();
            }
        }

        public override void OnRefresh()
        {
            Instanse = this;

            if (this._boomButton == null)
            {
                this._boomButton = gameObject.transform.FindChild("BoomButton").GetComponent<BoomButton>();
            }

            if (this._cancelButton == null)
            {
                this._cancelButton = gameObject.transform.FindChild("CancelBombButton").gameObject;
            }

            // The cancel button is hidden every time the frame is shown.
            this.HideCancelButton();
        }

        public override void OnButtonClick(ButtonBehaviour button)
        {
            // The base handler runs first, so a BackButton closes the frame.
            base.OnButtonClick(button);

            switch (button.name)
            {

                case "CancelBombButton":
                    QueueBoard.Instanse.SkipClick = true;
                    // Cancelling resets the current special to Simple and hides the button.
                    QueueBoard.Instanse.SetCurrentSpecType(SpecState.Simple);
                    this.HideCancelButton();
                    break;
            }
        }

        public void RefreshLevelIndex()
        {
            if (this._levelText == null)
            {
                this._levelText = gameObject.transform.FindChild("LevelIndexText").GetComponent<TextMeshProUGUI>();
            }

            // SelectedLevel is zero-based, so level 0 is shown as 1.
            this._levelText.text = (GamePrefs.SelectedLevel + 1).ToString();
        }

        public void TestEndGame()
        {
            // Sets the score to the converted product, doubled, then ends the game with false. For
            // example, 100 balls with a modifier of 1.5 give 150, and then 300.
            BallContainer.Instanse.PointBar.Score = Convert.ToInt32(BallContainer.Instanse.PointBar.MaxBallCount * BallContainer.Instanse.PointBar.ScoreModifier) * 2;
            BallContainer.Instanse.EndGame(false);
        }

        public void AppendBoom()
        {
            QueueBoard.Instanse.SkipClick = true;
            DestroyBallMachine.Instanse.AppendRandomBall(Enums.SpecState.Bomb);
        }

        public void AppendElectro()
        {
            QueueBoard.Instanse.SkipClick = true;
            DestroyBallMachine.Instanse.AppendRandomBall(Enums.SpecState.Electro);
        }

        public void ShowCancelButton()
        {
            this._cancelButton.SetActive(true);
        }

        public void HideCancelButton()
        {
            this._cancelButton.SetActive(false);
        }

        public void DesroyAllBoom()
        {
            QueueBoard.Instanse.SkipClick = true;
            BallCollection.AppendAllSpecBallsToDestroy();
        }

        public bool ShowBoomButton()
        {
            // The button is shown and started only when special balls exist; otherwise it stays as
            // it was and false is returned.
            if (BallCollection.HasSpecBalls())
            {
                this._boomButton.gameObject.SetActive(true);
                this._boomButton.Begin();
                return true;
            }
            return false;
        }
    }
}
