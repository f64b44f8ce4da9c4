/*
 * Shows the combo counter. A static Instanse is set in Start so other code can call PlayCombo or
 * Stop. PlayCombo shows a localised label with the combo number. It starts the camera shake,
 * animation and combo sound only when the combo animation is not already running.
 */
using Assets.Game.Tools;
using TMPro;
using UnityEngine;
using Assets.Game.Helpers;
using Assets.Game.Enums;
using static Assets.Game.Enviroments.CameraShake;

namespace Assets.Game.UI
{
    public class ComboBehaviour : MonoBehaviour
    {
        public static ComboBehaviour Instanse;
        TextMeshProUGUI _text;
        public void Start()
        {
            Instanse = this;
        }

        public void Stop()
        {
            // Looks the text up here because Stop or PlayCombo may be called before any other
            // setup on this component.
            if (_text == null)
                _text = gameObject.GetComponent<TextMeshProUGUI>();

            _text.enabled = false;
        }

        public void PlayCombo(int comboIndex)
        {
            if (_text == null)
                _text = gameObject.GetComponent<TextMeshProUGUI>();

            _text.enabled = true;
            _text.text = TranslateHelper.GetTextValue("Menu_Combo") + " " + comboIndex;
            // A combo that arrives while the animation is playing only updates the number, so
            // shakes and sounds do not stack.
            if (!animation.IsPlaying("ComboAnimation"))
            {
                ComboShaker.Shake(comboIndex);
                this.animation.Play("ComboAnimation");
                AudioHelper.PlayCombo(comboIndex);
            }
        }
    }
}
