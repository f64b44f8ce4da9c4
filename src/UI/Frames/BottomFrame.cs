/*
 * Sends the bottom bar's buttons, matched by Name, to FrameCanvasSystem: quests open the tutor
 * frame, store opens the shop, and levels and settings open their own frames. The base handler is
 * not called, so a BackButton here does nothing, and other names are ignored.
 */
using Assets.Game.Tools;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames.Base;

namespace Assets.Game.UI.Frames
{
    public class BottomFrame : FrameBase
    {
        public override void OnButtonClick(ButtonBehaviour button)
        {
            switch (button.Name)
            {
                case "QuestsButton":
                    FrameCanvasSystem.Instanse.ShowTutor();
                    break;
                case "StoreButton":
                    FrameCanvasSystem.Instanse.ShowShop();
                    break;
                case "LevelsButton":
                    
                    FrameCanvasSystem.Instanse.ShowLevels();
                    break;
                case "SettingsButton":
                    FrameCanvasSystem.Instanse.ShowSettings();
                    break;
            }
        }
    }
}
