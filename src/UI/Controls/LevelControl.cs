/*
 * Shows one level marker on the level map. It has four variants, "Star_0" to "Star_3", one for
 * each star result, and only the variant for the earned count is shown. A level-number text inside
 * that variant shows the number. Separate "Selected" and "NotSelected" children show the selection
 * state, and a click passes the level index to LevelsFrame.Instanse.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Assets.Game.UI.Frames;
using UnityEngine.UI;
namespace Assets.Game.UI.Controls
{
    public class LevelControl : MonoBehaviour
    {
        GameObject[] _stars;
        List<TextMeshProUGUI> _levelTexts;
        GameObject _selected;
        GameObject _notSelected;
        int _levelIndex;

        public void OnItemClick()
        {
            LevelsFrame.Instanse.OnItemClick(_levelIndex);
        }

        /// <summary>
        /// Shows exactly one of the Selected and NotSelected children.
        /// </summary>
        public void SetSelected(bool isSelected)
        {
            if (_selected == null)
                _selected = gameObject.transform.FindChild("Selected").gameObject;
            if (_notSelected == null)
                _notSelected = gameObject.transform.FindChild("NotSelected").gameObject;
            _selected.SetActive(isSelected);
            _notSelected.SetActive(!isSelected);
        }

        /// <summary>
        /// starsCount selects both the visible variant and the text to write, so it is expected to
        /// be 0 to 3.
        /// </summary>
        public void SetValue(int levelIndex, int starsCount)
        {
            if (_notSelected == null)
                _notSelected = gameObject.transform.FindChild("NotSelected").gameObject;
            if (_stars == null)
            {
                GameObject[] stars = new GameObject[4];
                for (int i = 0; i < stars.Length; i++)
                {
                    // Child names are fixed: "Star_0" to "Star_3", each with a "Level" child
                    // holding the number text.
                    stars[i] = gameObject.transform.FindChild("Star_" + i).gameObject;
                }

                _stars = stars;
            }

            if (_levelTexts == null)
            {
                List<TextMeshProUGUI> list = new List<TextMeshProUGUI>();
                foreach (GameObject go in _stars)
                {
                    list.Add(go.transform.FindChild("Level").GetComponent<TextMeshProUGUI>());
                }
                _levelTexts = list;
            }

            // Only the variant whose index equals starsCount stays active.
            for (int i = 0; i < _stars.Length; i++)
            {
                _stars[i].SetActive(starsCount == i);
            }
            // Rotates the unselected marker in 45° steps that repeat every four levels; level
            // index 6 gives (6 % 4) × 45 = 90°.
            _notSelected.transform.localRotation = Quaternion.Euler(0, 0, (levelIndex % 4) * 45);
            _levelIndex = levelIndex;
            // Shrinks the font as the displayed number gets longer. Indexes below 99 show 1–99 at
            // size 20 with spacing. Indexes below 999 show up to 999 at size 18. Larger indexes
            // use size 14.
            if (levelIndex < 99)
            {
                _levelTexts[starsCount].characterSpacing = 10;
                _levelTexts[starsCount].fontSize = 20;
            }
            else if(levelIndex<999)
            {
                _levelTexts[starsCount].characterSpacing = 0;
                _levelTexts[starsCount].fontSize = 18;
            }
            else
            {
                _levelTexts[starsCount].characterSpacing = 0;
                _levelTexts[starsCount].fontSize = 14;
            }
            // Only the active variant's text is updated, and the number is 1-based.
            _levelTexts[starsCount].text = (levelIndex + 1).ToString();
        }

    }
}
