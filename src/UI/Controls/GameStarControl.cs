/*
 * Shows a star that fills in proportion to a value clamped to 0..1. The "DisabledStar" child fills
 * the remainder. The "Particle" child is active only when the star is full.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

namespace Assets.Game.UI.Controls
{
    public class GameStarControl : MonoBehaviour
    {
        Image _imgValue, _disableImgValue;
        GameObject _particleSystem;
        public void SetValue(float value)
        {
            if(_imgValue==null)
                _imgValue = gameObject.GetComponent<Image>();

            if (_disableImgValue == null)
                _disableImgValue = gameObject.transform.FindChild("DisabledStar").GetComponent<Image>();

            if (_particleSystem == null)
                _particleSystem = gameObject.transform.FindChild("Particle").gameObject;

            // Clamps the value, so 1.4 gives 1 and −0.2 gives 0; 0.3 fills the star to 0.3 and the
            // disabled star to 0.7.
            value = Math.Max(0, value);
            value = Math.Min(1, value);

            _imgValue.fillAmount = value;
            _disableImgValue.fillAmount = (1 - value);
            // The particle appears only at exactly 1, which clamping guarantees for any input of 1
            // or more.
            _particleSystem.SetActive(value == 1);
        }
    }
}
