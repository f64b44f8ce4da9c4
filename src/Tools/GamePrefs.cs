using System;
using System.Collections.Generic;
using Assets.Game.Contracts;
using Assets.Game.Contracts.Serialize;
using Assets.Game.Enums;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Assets.Game.Tools
{
    /// <summary>
    /// Player progress, difficulty and settings kept in ObscuredPrefs, plus the level layouts read
    /// once from Resources.
    /// </summary>
    public static class GamePrefs
    {
        /// <summary>
        /// The level list pages to 400 pages of 20.
        /// </summary>
        public const int LevelCount = 8000;

        private static List<LevelContract> _levels;

        private static List<LevelContract> Levels
        {
            get
            {
                Init();
                return _levels;
            }
        }

        /// <summary>
        /// Reads the level layouts once.
        /// </summary>
        public static void Init()
        {
            if (_levels == null)
            {
                _levels = LevelContract.ReadFromResources();
            }
        }

        public static int SelectedLevel
        {
            get { return ObscuredPrefs.GetInt("SelectedLevel", 0); }
            set { ObscuredPrefs.SetInt("SelectedLevel", value); }
        }

        /// <summary>
        /// Keeps SelectedLevel between 0 and the first level without stars.
        /// </summary>
        public static void CheckSelectedLevel()
        {
            SelectedLevel = Math.Max(0, Math.Min(SelectedLevel, GetFirstNotComplitedLevel(GetLevels())));
        }

        public static void MoveNextLevel()
        {
            SelectedLevel = Math.Min(SelectedLevel + 1, LevelCount - 1);
        }

        public static int WinCount
        {
            get { return ObscuredPrefs.GetInt("WinCount", 0); }
            set { ObscuredPrefs.SetInt("WinCount", value); }
        }

        /// <summary>
        /// Shots between added rows before rounding; never below 1, since QueueBoard divides by it.
        /// </summary>
        public static float CurrentForceMax
        {
            get { return Math.Max(1, ObscuredPrefs.GetFloat("CurrentForceMax", 5)); }
            set { ObscuredPrefs.SetFloat("CurrentForceMax", Math.Max(1, value)); }
        }

        /// <summary>
        /// Budget of random dark balls per game; never below 0.
        /// </summary>
        public static float CurrentBlackBallCount
        {
            get { return ObscuredPrefs.GetFloat("CurrentBlackBallCount", 2); }
            set { ObscuredPrefs.SetFloat("CurrentBlackBallCount", Math.Max(0, value)); }
        }

        public static int CurrentScore
        {
            get { return ObscuredPrefs.GetInt("CurrentScore", 0); }
            set { ObscuredPrefs.SetInt("CurrentScore", value); }
        }

        public static int BombCount
        {
            get { return ObscuredPrefs.GetInt("BombCount", 3); }
            set { ObscuredPrefs.SetInt("BombCount", Math.Max(0, value)); }
        }

        public static int ElectroCount
        {
            get { return ObscuredPrefs.GetInt("ElectroCount", 3); }
            set { ObscuredPrefs.SetInt("ElectroCount", Math.Max(0, value)); }
        }

        public static int SchemaCount
        {
            get { return Levels.Count; }
        }

        /// <summary>
        /// The stored layout, edited in place by the level editor; levels past the schema reuse
        /// its layouts in turn.
        /// </summary>
        public static LevelContract GetLevel(int index)
        {
            return Levels[index % Levels.Count];
        }

        public static int AppendLevel(LevelContract level)
        {
            Levels.Add(level);
            return Levels.Count - 1;
        }

        public static void SaveLevels()
        {
            LevelContract.SaveToResource(Levels);
        }

        /// <summary>
        /// Stars per level, 0 for a level not yet won; stored as one digit per level.
        /// </summary>
        public static byte[] GetLevels()
        {
            var result = new byte[LevelCount];
            string stars = ObscuredPrefs.GetString("Stars", string.Empty);
            for (int i = 0; i < stars.Length && i < LevelCount; i++)
            {
                result[i] = (byte)(stars[i] - '0');
            }
            return result;
        }

        public static int GetFirstNotComplitedLevel(byte[] levels)
        {
            int index = Array.IndexOf(levels, (byte)0);
            return index == -1 ? levels.Length - 1 : index;
        }

        /// <summary>
        /// Keeps the best stars of the level.
        /// </summary>
        public static void OnWinGame(int level, byte stars)
        {
            byte[] levels = GetLevels();
            if (stars <= levels[level])
            {
                return;
            }
            levels[level] = stars;
            int last = Array.FindLastIndex(levels, s => s > 0);
            var text = new char[last + 1];
            for (int i = 0; i <= last; i++)
            {
                text[i] = (char)('0' + levels[i]);
            }
            ObscuredPrefs.SetString("Stars", new string(text));
        }

        /// <summary>
        /// Moves the star scale halfway from the modifier the game was played with to the score
        /// per ball it reached, so the stars follow how well wins go; never below 1.
        /// </summary>
        public static void AppendResult(int level, float scoreModifier, float fraction)
        {
            ObscuredPrefs.SetFloat("ScoreModifier", Math.Max(1, (scoreModifier + fraction) / 2));
        }

        public static float GetCurrentScoreModifier(int level, bool isFromLevels)
        {
            return Math.Max(1, ObscuredPrefs.GetFloat("ScoreModifier", 1));
        }

        public static bool IsFirstTutor()
        {
            return !ObscuredPrefs.GetBool("FirstTutorShowed", false);
        }

        public static void FirstTutorShowed()
        {
            ObscuredPrefs.SetBool("FirstTutorShowed", true);
        }

        public static LanguageCode GetLanguage()
        {
            if (!ObscuredPrefs.HasKey("Language"))
            {
                return LanguageHelper.Convert(Application.systemLanguage);
            }
            return (LanguageCode)ObscuredPrefs.GetInt("Language", 0);
        }

        public static void SetLanguage(LanguageCode language)
        {
            ObscuredPrefs.SetInt("Language", (int)language);
        }

        /// <summary>
        /// Set once the disableads product is bought.
        /// </summary>
        public static bool IsDisabledAds
        {
            get { return ObscuredPrefs.GetBool("IsDisabledAds", false); }
            set { ObscuredPrefs.SetBool("IsDisabledAds", value); }
        }

        public static DateTime GetPrevAdsShowTime()
        {
            return new DateTime(long.Parse(ObscuredPrefs.GetString("PrevAdsShowTime", "0")));
        }

        public static void UpdatePrevAdsShowTime()
        {
            ObscuredPrefs.SetString("PrevAdsShowTime", DateTime.Now.Ticks.ToString());
        }

        public static void SaveGame(SaveGameInfo info)
        {
            ObscuredPrefs.SetString("SavedGame", Convert.ToBase64String(SerializeTool.SerializeSaveGame(info)));
        }

        /// <summary>
        /// The saved game, or null when there is none or it cannot be read.
        /// </summary>
        public static SaveGameInfo GetSavedGame()
        {
            if (!ObscuredPrefs.HasKey("SavedGame"))
            {
                return null;
            }

            try
            {
                return DeserializeTool.DeserializeSaveGame(Convert.FromBase64String(ObscuredPrefs.GetString("SavedGame")));
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                DeleteSavedGame();
                return null;
            }
        }

        public static void DeleteSavedGame()
        {
            ObscuredPrefs.DeleteKey("SavedGame");
        }
    }
}
