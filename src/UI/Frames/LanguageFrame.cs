/*
 * Language picker. On each show it gives the button whose Lang equals the stored language the
 * active sprite and color, and gives all other buttons the inactive ones. Escape closes it through
 * the frame system.
 */
using System.Collections.Generic;
using Assets.Game.Enums;
using Assets.Game.Tools;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames.Base;
using UnityEngine;

namespace Assets.Game.UI.Frames
{
    public class LanguageFrame : FrameBase
    {
        private List<LangButton> _buttons;
        public Sprite NotActiveSprite;
        public Sprite ActiveSprite;
        public Color NotActiveColor;
        public Color ActiveColor;
        private void Update()
        {
            // Update runs only while the frame is active, so Escape acts only when this frame is
            // shown.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                FrameCanvasSystem.Instanse.OnCloseButton();
            }
        }

        public override void OnRefresh()
        {
            // Buttons are gathered once and from direct children only; children without a
            // LangButton are skipped.
            if (this._buttons == null)
            {
                List<LangButton> buttons = new List<LangButton>();
                foreach (Transform child in gameObject.transform)
                {
                    LangButton b = child.GetComponent<LangButton>();
                    if (b != null)
                    {
                        buttons.Add(b);
                    }
                }

                this._buttons = buttons;
            }


            this.RefreshCurrentLanguage();
        }

        private void RefreshCurrentLanguage()
        {
            LanguageCode selectedLanguage = GamePrefs.GetLanguage();
            for (int i = 0; i < this._buttons.Count; i++)
            {
                if (this._buttons[i].Lang == selectedLanguage)
                {
                    this._buttons[i].RefreshSelected(this.ActiveSprite, this.ActiveColor);
                }
                else
                {
                    this._buttons[i].RefreshSelected(this.NotActiveSprite, this.NotActiveColor);
                }
            }
        }
    }
}
