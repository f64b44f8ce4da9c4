/*
 * Tracks a level's score and balls and draws them as two fill bars and a score text. BeginGame or
 * Deserialize must run first: they cache the child components and set the score modifier that the
 * maximum score comes from. AppendScore adds points and removes balls. Update moves the bars
 * toward their targets every frame. SerializeTo and Deserialize save and restore the same five
 * values.
 */
using System;
using Assets.Game.Contracts.Serialize;
using Assets.Game.Tools;
using TMPro;
using UnityEngine;
using Assets.Game.Enums;

namespace Assets.Game.UI.Controls
{
    public class PointBar : MonoBehaviour
    {
        UnityEngine.UI.Image[] _values;

        TextMeshProUGUI _scoreText;

        public float ScoreModifier;
        public int BallCount;
        public int MaxBallCount;
        /// <summary>
        /// Score for a full bar: MaxBallCount × ScoreModifier, recalculated whenever MaxBallCount
        /// changes.
        /// </summary>
        float _maxScore;
        public int Score;

        bool _isFromLevels;

        public void Deserialize(SaveGameInfo info)
        {
            // Must be set before CheckCaches, because the level-mode modifier depends on it.
            _isFromLevels = info.IsFromLevels;
            CheckCaches();
            BallCount = info.BallCount;
            MaxBallCount = info.MaxBallCount;
            _maxScore = info.MaxScore;
            Score = info.Score;

            // Bars are set directly on load so they do not animate from zero. With 20 of 50 balls
            // left, valueBall = 1 − 20 / 50 = 0.6.
            float valueBall = 1 - (float)BallCount / MaxBallCount;
            // The score bar is capped at the ball bar, so it never shows more than the balls used.
            float valueScore = Math.Min(valueBall, Score / _maxScore);
            _values[1].fillAmount = valueBall;
            _values[0].fillAmount = valueScore;

            // Adding zero just redraws the score text.
            AppendScore(0, 0);
        }

        public void SerializeTo(SaveGameInfo info)
        {
            info.BallCount = BallCount;
            info.IsFromLevels = _isFromLevels;
            info.MaxBallCount = MaxBallCount;
            info.MaxScore = _maxScore;
            info.Score = Score;
        }

        void CheckCaches()
        {
            // In level mode the modifier drops by 0.15 but not below 1, so 1.4 becomes 1.25 and
            // 1.1 becomes 1.
            ScoreModifier = GamePrefs.GetCurrentScoreModifier(GamePrefs.SelectedLevel, _isFromLevels);
            if (_isFromLevels)
                ScoreModifier = Math.Max(1, ScoreModifier - 0.15f);

            if (_values == null)
            {
                UnityEngine.UI.Image[] values = new UnityEngine.UI.Image[4];
                values[0]=gameObject.transform.FindChild("Value_0").GetComponent<UnityEngine.UI.Image>();
                values[1] = gameObject.transform.FindChild("Value_1").GetComponent<UnityEngine.UI.Image>();
                _values = values;
            }
            
            if (_scoreText == null)
                _scoreText = gameObject.transform.FindChild("ScoreText").GetComponent<TextMeshProUGUI>();
        }

        public void OnForceBall()
        {
            // Adding a ball raises both counts, so the used-ball fraction holds steady while the
            // maximum score grows with the new total.
            BallCount++;
            MaxBallCount++;
            OnMaxBallsChanged();
        }

        /// <summary>
        /// Starts with every ball unused, so both bars have a target of 0. The maximum score is
        /// recalculated after CheckCaches has set the modifier.
        /// </summary>
        public void BeginGame(int ballCount, bool isFromLevels)
        {
            _isFromLevels = isFromLevels;
            CheckCaches();
            BallCount = ballCount;
            MaxBallCount = ballCount;
            Score = 0;
            OnMaxBallsChanged();
            AppendScore(0, 0);
        }

        public byte StarCount
        {
            get
            {
                // Rounds score / maximum × 3 − 0.5 and clamps it to 1..3. A score of 120 out of
                // 100 gives 3.1, which is 3 stars. A score of 0 gives −0.5, rounds to 0 and is
                // raised to 1.
                return Math.Max((byte)1, Math.Min((byte)3, (byte)Math.Round(Score / _maxScore * 3 - 0.5f)));
            }
        }

        void OnMaxBallsChanged()
        {
            _maxScore = MaxBallCount * ScoreModifier;
        }

        public void AppendScore(int score, int ballCount)
        {
            Score += score;
            _scoreText.text = Score.ToString();
            // The ball count is floored at zero, so a larger ballCount empties the bar without
            // going negative.
            BallCount -= ballCount;
            if (BallCount < 0)
                BallCount = 0;
        }

        void Update()
        {
            // Nothing is drawn until BeginGame or Deserialize has cached the bars.
            if (_values == null)
                return;
            float valueBall = 1 - (float)BallCount / MaxBallCount;
            float valueScore = Math.Min(valueBall, Score / _maxScore);

            // Bars grow by 0.05 per second until they reach their target. A bar above its target
            // snaps down to it on the next frame, because the clamp catches it after the increase.
            if (_values[1].fillAmount != valueBall)
            {
                _values[1].fillAmount += Time.deltaTime * 0.05f;
                if (_values[1].fillAmount > valueBall)
                    _values[1].fillAmount = valueBall;
            }
            if (_values[0].fillAmount != valueScore)
            {
                _values[0].fillAmount += Time.deltaTime * 0.05f;
                if (_values[0].fillAmount > valueScore)
                    _values[0].fillAmount = valueScore;
            }
        }
    }
}
