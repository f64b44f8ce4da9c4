/*
 * Timed opening frame: Start initializes audio and plays the Pegi3 sound, and three seconds later
 * Update starts the music and shows the splash frame.
 */
using System;
using Assets.Game.Enums;
using Assets.Game.Helpers;
using Assets.Game.Tools;
using Assets.Game.UI.Frames.Base;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.UI.Frames
{
    public class PegiFrame : FrameBase
    {
        private DateTime _startDate;

        private void Start()
        {
            this._startDate = DateTime.Now;

            AudioHelper.Init();
            AudioHelper.PlaySound(SoundType.Pegi3);
        }

        private void Update()
        {
            if ((DateTime.Now - this._startDate).TotalMilliseconds < 3000)
            {
                return;
            }

            this.BeginGame();
        }

        private void BeginGame()
        {
            AudioHelper.BeginMusic();
            // ShowSplash closes every frame, including this one, which stops Update from calling
            // this again.
            FrameCanvasSystem.Instanse.ShowSplash();
        }
    }
}
