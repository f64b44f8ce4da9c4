/*
 * Drives the start menu. OnRefresh shows the level the player will enter next. OnButtonClick sends
 * the Play button to one of three paths: the first-run tutorial, a restored saved game, or a new
 * game. Exit quits the application. GetLanguage is a standalone helper that reads the Android
 * device's default locale language.
 */
using Assets.Game.Contracts.Serialize;
using Assets.Game.Tools;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames.Base;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.UI.Frames
{
    public class SplashFrame : FrameBase
    {
        private const string PlayButton = "PlayButton";
        private const string ExitButton = "ExitButton";

        private TextMeshProUGUI _levelText;
        public Camera GameCameraObject;
        public Camera SplashCameraObject;
        public GameObject SplashWavesObject;

        /// <summary>
        /// Reads java.util.Locale.getDefault().getLanguage() through Unity's Android JNI wrappers.
        /// Any exception, for example when not running on Android, returns the literal "Error"
        /// instead of a language code.
        /// </summary>
        public static string GetLanguage()
        {
            try
            {
                AndroidJavaClass cls = new AndroidJavaClass("java.util.Locale");
                AndroidJavaObject locale = cls.CallStatic<AndroidJavaObject>("getDefault");
                return locale.Call<string>("getLanguage");
            }
            catch (Exception ex)
            {
                return "Error";
            }
        }

        public override void OnRefresh()
        {
            if (_levelText == null)
            {
                _levelText = gameObject.transform.FindChild("PlayButton/LevelText").GetComponent<TextMeshProUGUI>();
            }
            
            GamePrefs.CheckSelectedLevel();
            // SelectedLevel is zero-based and shown one-based, so a SelectedLevel of 4 is
            // displayed as 5. CheckSelectedLevel runs first, before the value is read.
            _levelText.text = TranslateHelper.GetTextValue("Menu_EndLevel") + " " + (GamePrefs.SelectedLevel + 1);
        }

        public override void OnButtonClick(ButtonBehaviour button)
        {
            switch(button.Name)
            {
                case PlayButton:
                    if (GamePrefs.IsFirstTutor() == true)
                    {
                        // Setting IsFirstTutor makes TutorFrame start a game and record the
                        // tutorial as shown when it closes.
                        FrameCanvasSystem.Instanse.ShowTutor().IsFirstTutor = true;
                    }
                    else
                    {
                        SaveGameInfo save = GamePrefs.GetSavedGame();
                        // A missing save, or one with fewer than 4 balls, starts a new game
                        // instead of restoring.
                        if (save == null || save.Balls.Count < 4)
                        {
                            BallContainer.Instanse.BeginGame(false);
                        }
                        else
                        {
                            // If Deserialize throws, the exception is logged, the partly restored
                            // game is ended, and a new game is started in its place.
                            try
                            {
                                BallContainer.Instanse.Deserialize(save);
                            }
                            catch (Exception ex)
                            {
                                Debug.LogException(ex);
                                BallContainer.Instanse.OnGameEnd();
                                BallContainer.Instanse.BeginGame(false);
                            }
                        }
                    }
                    break;

                case ExitButton:
                    Application.Quit();
                    break;
            }
        }
    }
}
