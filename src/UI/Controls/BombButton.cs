/*
 * Drives the Bomb and Electro power-up buttons. Each enabled button registers itself in a static
 * field that matches its Type. It shows the owned count from GamePrefs, or "+" when none are
 * owned. On click it either opens the shop or arms the queue with that power-up.
 */
using Assets.Game.Enums;
using Assets.Game.UI.Frames;
using Assets.Game.Queue;
using Assets.Game.Tools;
using TMPro;
using UnityEngine;
using Assets.Game.Contracts;

namespace Assets.Game.UI.Controls
{
    public class BombButton : MonoBehaviour
    {
        /// <summary>
        /// One static slot for each power-up type, filled in OnEnable; a later enabled button of
        /// the same Type replaces the earlier one.
        /// </summary>
        public static BombButton FireButton;
        public static BombButton ElectroButton;

        TextMeshProUGUI _countText;

        public SpecState Type;

        void OnEnable()
        {
            if (_countText == null)
                _countText = gameObject.transform.FindChild("Count").GetComponent<TextMeshProUGUI>();

            switch (Type)
            {
                case SpecState.Bomb: FireButton = this; break;
                case SpecState.Electro: ElectroButton = this; break;
            }
            RefreshCount();
        }

        /// <summary>
        /// RefreshCount must run after OnEnable has cached _countText. A zero count shows "+" to
        /// suggest buying more.
        /// </summary>
        public void RefreshCount()
        {
            switch (Type)
            {
                case SpecState.Bomb:
                    if (GamePrefs.BombCount == 0)
                        _countText.text = "+";
                    else
                        _countText.text = GamePrefs.BombCount.ToString();
                    break;
                case SpecState.Electro:
                    if (GamePrefs.ElectroCount == 0)
                        _countText.text = "+";
                    else
                        _countText.text = GamePrefs.ElectroCount.ToString();
                    break;
            }
        }

        /// <summary>
        /// Maps a count to a font size: 5 gives 18, 42 gives 12, and 150 gives 10.
        /// </summary>
        int GetBombTextSize(int count)
        {
            if (count < 10)
                return 18;
            else if (count < 100)
                return 12;
            else
                return 10;
        }

        void ShowShop()
        {
            // The balls are frozen before the shop opens from inside a game.
            BallCollection.SetFreeze(true);
            FrameCanvasSystem.Instanse.ShowShopFromGame();
        }

        public void OnBombClick()
        {
            // Sets SkipClick before anything else, so the queue knows this click belongs to the
            // button on both the shop path and the arm path.
            QueueBoard.Instanse.SkipClick = true;
            if (Type == SpecState.Electro)
            {
                if (GamePrefs.ElectroCount == 0)
                {
                    ShowShop();
                    return;
                }
            }
            else if (Type == SpecState.Bomb)
            {
                if (GamePrefs.BombCount == 0)
                {
                    ShowShop();
                    return;
                }
            }
            QueueBoard.Instanse.SetCurrentSpecType(Type);
            GameFrame.Instanse.ShowCancelButton();
        }
    }
}
