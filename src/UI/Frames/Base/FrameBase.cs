/*
 * Base for the frames: FrameCanvasSystem calls OnRefresh whenever it shows a frame, and a button
 * named BackButton asks it to close the frame.
 */
using Assets.Game.UI.Controls;
using UnityEngine;

namespace Assets.Game.UI.Frames.Base
{
    public class FrameBase : MonoBehaviour
    {
        public virtual void OnRefresh()
        {
        }

        public virtual void OnButtonClick(ButtonBehaviour button)
        {
            if (button.name == "BackButton")
            {
                FrameCanvasSystem.Instanse.OnCloseButton();
            }
        }
    }
}
