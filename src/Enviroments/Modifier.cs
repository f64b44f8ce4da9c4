/*
 * Start sets the static Instanse and caches the CameraShake and text on this object, so
 * SetModifier and Stop need Start to have run first. SetModifier records the time of each change,
 * and Update measures from that time.
 */
using System;
using Assets.Game.Machines;
using TMPro;
using UnityEngine;

namespace Assets.Game.Enviroments
{
    /// <summary>
    /// Shows the combo multiplier text and drives the screen shake; the text hides itself once the
    /// combo step (DestroyBallMachine.ComboStepMs) has passed since the last change.
    /// </summary>
    public class Modifier : MonoBehaviour
    {
        public static Modifier Instanse;

        private DateTime _lastModifierChanged;

        private TextMeshProUGUI _text;

        private CameraShake _shaker;

        public bool ResetPositionOnStop;

        void Start()
        {
            Instanse = this;
            if(_shaker == null)
            {
                _shaker = gameObject.GetComponent<CameraShake>();
            }

            if (_text == null)
            {
                _text = gameObject.GetComponent<TextMeshProUGUI>();
            }

            _lastModifierChanged = DateTime.Now;
        }

        void Update()
        {
            if ((DateTime.Now - _lastModifierChanged).TotalMilliseconds > DestroyBallMachine.ComboStepMs)
            {
                Stop();
            }
        }


        public void Stop()
        {
            _shaker.Stop();

            _text.enabled = false;

            // Moves the object back to its parent's origin.
            if (ResetPositionOnStop)
            {
                gameObject.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Maps a combo index to a multiplier in half steps, capped at 2. For example, 1 gives 0.5,
        /// 3 gives 1.5 and 6 gives 2. An index of 0 hides the text and returns 0 without shaking or
        /// resetting the timer.
        /// </summary>
        public float SetModifier(int comboIndex)
        {
            _text.enabled = comboIndex > 0;

            if(comboIndex == 0)
            {
                return 0;
            }

            _shaker.Shake(comboIndex);

            float value = (Math.Min(comboIndex, 4) * 0.5f);

            _text.text = value.ToString();

            _lastModifierChanged = DateTime.Now;

            return value;
        }
    }
}
