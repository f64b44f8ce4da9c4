/*
 * Shows a seven-second countdown button that detonates all special balls when pressed. Begin must
 * be called before the button is shown, because Update reads the text and start time that Begin
 * sets. It hides itself when the countdown runs out, when no special balls remain, or after it is
 * clicked.
 */
using Assets.Game.Contracts;
using Assets.Game.Enums;
using Assets.Game.Helpers;
using Assets.Game.Queue;
using Assets.Game.Tools;
using Assets.Game.UI.Frames;
using TMPro;
using UnityEngine;
using System;

namespace Assets.Game.UI.Controls
{
    public class BoomButton : MonoBehaviour
    {
        const int MaxSecond = 7;
        DateTime _startTime;
        int _currentSecond;
        TextMeshProUGUI _text;
        public void Begin()
        {
            _text = gameObject.transform.FindChild("Text").GetComponent<TextMeshProUGUI>();
            _text.text = MaxSecond.ToString();
            _currentSecond = 0;
            _startTime = DateTime.Now;
        }

        void Update()
        {
            // Uses wall-clock time, so the countdown ignores Time.timeScale.
            double seconds = (DateTime.Now - _startTime).TotalSeconds;
            // Each second boundary shows the remaining count and ticks once: "7" just after start,
            // then "6" after 1 s, and so on. After more than 7 s, _currentSecond reaches 8 and the
            // button hides.
            if (seconds > _currentSecond)
            {
                _text.text = (MaxSecond - _currentSecond).ToString();
                _currentSecond++;
                AudioHelper.PlaySound(SoundType.MechTick);
                if (!BallCollection.HasSpecBalls() || _currentSecond > MaxSecond)
                {
                    Hide();
                }
            }
        }

        public void OnBoomClick()
        {
            // Marks the click as handled by the UI before the balls are set to destroy.
            QueueBoard.Instanse.SkipClick = true;
            Boom();
            Hide();
        }

        void Boom()
        {
            BallCollection.AppendAllSpecBallsToDestroy();
        }

        void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
