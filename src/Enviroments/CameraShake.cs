/*
 * Shakes its own transform for cduration seconds after Shake is called, then restores it. Start
 * registers the instance found on the main camera or the combo menu in one of two static slots.
 * Shake stores the current local position and a magnitude, Update offsets from that position each
 * frame, and Stop puts it back.
 */
using UnityEngine;

namespace Assets.Game.Enviroments
{
    public class CameraShake : MonoBehaviour
    {
        public static CameraShake CameraShaker;
        public static CameraShake ComboShaker;
        public float cduration = 0.5f; // duration of the shake effect.
        public float cmagnitude = 5f; // magnitude
        public bool IsShake = false;
        public bool IsResetLocalPosition = false;

        private float elapsed = 0.0f;
        private Vector3 originalCamPos;
        private Transform _tr;
        private float _currentMagnitude;
        

        private void Start()
        {
            if(gameObject.name == "Main Camera")
			{
                CameraShaker = this;
            }
            else if(gameObject.name == "Menu_Combo")
			{
                ComboShaker = this;
            }
            _tr = gameObject.transform;
        }

        public void Stop()
        {
            // Does nothing when not shaking, so only the first Stop restores; with
            // IsResetLocalPosition the transform ends at zero instead of the stored position.
            if (!IsShake)
            {
                return;
            }
            IsShake = false;
            _tr.localPosition = originalCamPos;            
            if(IsResetLocalPosition)
			{
                _tr.localPosition = Vector3.zero;
			}
        }

        public void Shake(int comboCount)
        {
            elapsed = 0f;
            originalCamPos = _tr.localPosition;
            // Under 3 combos the magnitude is cmagnitude, at 3 or 4 it is 1.5 times that, and from
            // 5 it is twice that, all scaled by Screen.height / 854. At 854 pixels high with combo
            // 4, the default gives 7.5.
            if (comboCount < 3)
            {
                _currentMagnitude = cmagnitude * (Screen.height / 854f);
            }
            else if (comboCount < 5)
            {
                _currentMagnitude = cmagnitude * 1.5F * (Screen.height / 854f);
            }
            else
            {
                _currentMagnitude = cmagnitude * 2F * (Screen.height / 854f);
            }
            IsShake = true;
        }

        void Update()
        {
            if (!IsShake)
                return;

            elapsed += Time.deltaTime;

            float percentComplete = elapsed / cduration;
            // The damper stays 1 for the first three quarters of the duration and falls linearly
            // to 0 at the end. With the elapsed / cduration ramp below, the shake grows and then
            // fades.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            float x = (float)(System.Math.Cos(elapsed * 20) * 0.5 + System.Math.Cos(elapsed * 60) * 0.3 + System.Math.Cos(elapsed * 90) * 0.1);
            float y = (float)(System.Math.Sin(elapsed * 18) * 0.5 + System.Math.Cos(elapsed * 65) * 0.3 + System.Math.Sin(elapsed * 92) * 0.1);

            x *= _currentMagnitude * elapsed / cduration;
            y *= _currentMagnitude * elapsed / cduration; 

            x *= damper;
            y *= damper;

            _tr.localPosition = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

            if (elapsed >= cduration)
            {
                Stop();
            }
        }
    }
}
