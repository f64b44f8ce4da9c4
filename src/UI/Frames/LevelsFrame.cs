/*
 * Level grid paged twenty levels at a time. Item controls are found once under ComboBox, the
 * per-level bytes are read from GamePrefs on every show, and the grid opens on the page of the
 * first level not yet completed, which is also highlighted. Left and Right move between pages, and
 * clicking an item starts that level if it is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Game.Tools;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames.Base;
using UnityEngine;

namespace Assets.Game.UI.Frames
{
    public class LevelsFrame : FrameBase
    {
        public static LevelsFrame Instanse;
        private List<LevelControl> _items;
        private int _selectedLevelIndex;
        private int _pageIndex;

        private byte[] _levels;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                FrameCanvasSystem.Instanse.OnCloseButton();
            }
        }

        public override void OnRefresh()
        {
            Instanse = this;
            if (this._items == null)
            {
                List<LevelControl> list = new List<LevelControl>();
                Transform comboTransform = gameObject.transform.FindChild("ComboBox");

                foreach (Transform child in comboTransform)
                {
                    LevelControl c = child.GetComponent<LevelControl>();
                    if (c != null)
                    {
                        list.Add(c);
                    }
                }

                this._items = list;
            }

            this._levels = GamePrefs.GetLevels();

            this._selectedLevelIndex = GamePrefs.GetFirstNotComplitedLevel(this._levels);
            // Integer division picks the page: if the first level not yet completed is 45, page 2
            // opens, covering levels 40 to 59.
            this._pageIndex = this._selectedLevelIndex / 20;
            this.CheckCurrentLevel();
        }

        private void CheckCurrentLevel()
        {
            for (int i = 0; i < this._items.Count; i++)
            {
                // Item i shows level i plus twenty per page, so _levels must cover the last item
                // of every page that can be reached.
                int levelIndex = i + (this._pageIndex * 20);

                LevelControl c = this._items[i];
                c.SetValue(levelIndex, this._levels[levelIndex]);
                c.SetSelected(this._selectedLevelIndex == levelIndex);
            }
        }

        public override void OnButtonClick(ButtonBehaviour button)
        {
            base.OnButtonClick(button);

            switch (button.name)
            {

                case "RightButton":
                    this._pageIndex++;
                    this._pageIndex = Math.Min(399, this._pageIndex);
                    // Paging right stops at 399 and at one page past the page of the first level
                    // not yet completed; for level 45, the last page is 3.
                    this._pageIndex = Math.Min(this._pageIndex, GamePrefs.GetFirstNotComplitedLevel(this._levels) / 20 + 1);
                    this.CheckCurrentLevel();
                    break;

                case "LeftButton":
                    this._pageIndex--;
                    this._pageIndex = Math.Max(0, this._pageIndex);
                    this.CheckCurrentLevel();
                    break;
            }
        }

        public void OnItemClick(int levelIndex)
        {
            // A level opens if its byte is nonzero or if it is at or before the first level not
            // yet completed. With that level at 45, a zero-valued level 46 is ignored.
            if (this._levels[levelIndex] > 0 || levelIndex <= GamePrefs.GetFirstNotComplitedLevel(this._levels))
            {
                GamePrefs.SelectedLevel = levelIndex;
                BallContainer.Instanse.BeginGame(true);
            }
        }
    }
}
