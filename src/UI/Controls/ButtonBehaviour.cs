/*
 * Wires a UI Button to the FrameBase it sits under. Start finds the parent frame and the Button,
 * then replaces the Button's listeners with one that plays a tick and passes this component to the
 * frame.
 */
using UnityEngine.UI;
using Assets.Game.Helpers;
using Assets.Game.Enums;
using UnityEngine;
using Assets.Game.UI.Frames.Base;

namespace Assets.Game.UI.Controls
{
    /// <summary>
    /// Обработка события нажатия кнопки
    /// </summary>
    public class ButtonBehaviour : MonoBehaviour
    {
        FrameBase _frame;
        [System.NonSerialized]
        public string Name;

        void Start()
        {
            // If there is no parent frame or no Button, it logs and does not wire the click at
            // all.
            _frame = gameObject.GetComponentInParent<FrameBase>();
            if (_frame == null)
            {
                Debug.Log(gameObject.name + " frame not found");
                return;
            }
            Button btn = gameObject.GetComponent<Button>();
            if (btn == null)
            {
                Debug.Log(gameObject.name + " button not found");
                return;
            }
            // The frame tells buttons apart by this Name, which is the GameObject name.
            Name = gameObject.name;
            // Removing the existing listeners first leaves this handler as the button's only click
            // action, even if Start's wiring is repeated.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(OnButtonClick);
        }

        void OnButtonClick()
        {
            AudioHelper.PlaySound(SoundType.MechTick);
            _frame.OnButtonClick(this);
        }
    }
}
