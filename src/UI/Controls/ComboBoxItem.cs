/*
 * Shows one entry in a level list: the 1-based level number, plus child images named "Star" tinted
 * by how many stars were earned. A click reports the stored level index to LevelsFrame.Instanse.
 */
using UnityEngine.UI;
using Assets.Game.UI.Frames;
using UnityEngine;
using System.Collections.Generic;
using TMPro;

namespace Assets.Game.UI.Controls
{
    public class ComboBoxItem : MonoBehaviour
    {

        TextMeshProUGUI _text;
        List<Image> _stars;
        int _levelIndex;

        public Color ActiveStarColor;
        public Color NotActiveStarColor;
        public void OnItemClick()
        {
            LevelsFrame.Instanse.OnItemClick(_levelIndex);
        }

        public void SetValue(int levelIndex, int starsCount)
        {
            if (_text == null)
                _text = gameObject.GetComponent<TextMeshProUGUI>();

            // Star images are collected once, by name, in the order GetComponentsInChildren
            // returns them; any other child Image is ignored.
            if (_stars == null)
            {
                List<Image> list = new List<Image>();
                Image[] array = gameObject.GetComponentsInChildren<Image>();
                foreach (Image img in array)
                {
                    if (img.name == "Star")
                        list.Add(img);
                }
                _stars = list;
            }

            _levelIndex = levelIndex;

            // Shows level index 0 as "1".
            _text.text = (levelIndex + 1).ToString();

            for (int i = 0; i < _stars.Count; i++)
            {
                // Colours the first starsCount stars as active; with 3 stars and starsCount 2,
                // stars 0 and 1 are active and star 2 is not.
                _stars[i].color = i < starsCount ? ActiveStarColor : NotActiveStarColor;
            }
        }


    }
}
