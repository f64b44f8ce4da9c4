/*
 * Runs the shop screen, which keeps every item button hidden until the purchase service reports a
 * connection. OnRefresh registers the static Instanse, hides the shadow, clears
 * IsConnectionChecked and opens the store. Until the connection appears, each Update hides the
 * buttons and advances the ConnectionMachine text. When PurchaseHelper.IsConnected turns true,
 * Update marks the machine connected, sets IsConnectionChecked and calls OnPurchased to show the
 * buttons. Escape closes the frame in either state.
 */
using System;
using Assets.Game.Enums;
using Assets.Game.Machines;
using Assets.Game.Tools;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames.Base;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Assets.Game.UI.Frames
{
    public class ShopFrame : FrameBase
    {
        /// <summary>
        /// Reassigned on every OnRefresh, so it points at the shop frame refreshed most recently.
        /// </summary>
        public static ShopFrame Instanse;
        private List<ShopItemButton> _buttons;
        private ConnectionMachine _connectionMachine;
        private Image _shadowImg;

        /// <summary>
        /// While false, Update keeps polling and hiding buttons. Once true, Update only handles
        /// Escape until the next OnRefresh resets it.
        /// </summary>
        public bool IsConnectionChecked;

        private void Update()
        {
			if (Input.GetKeyDown(KeyCode.Escape))
			{
                // This runs before the connection check, so Escape closes the frame both while
                // waiting and after connecting.
                FrameCanvasSystem.Instanse.OnCloseButton();
            }

            if (IsConnectionChecked == true)
            {
                return;
            }

            // Calling this every waiting frame also builds the _buttons cache before OnPurchased
            // reads it below.
            HideButtons();
            if (_connectionMachine == null)
            {
                // Created lazily on the first waiting frame and reused on later refreshes.
                _connectionMachine = new ConnectionMachine(gameObject.transform.FindChild("ConnectionText").GetComponent<TextMeshProUGUI>());
            }

            _connectionMachine.OnUpdate(DateTime.Now);
            if (PurchaseHelper.IsConnected == true)
            {
                _connectionMachine.SetAsConnected();
                IsConnectionChecked = true;
                OnPurchased();
            }
        }

        public override void OnRefresh()
        {
            Instanse = this;
            if (_shadowImg == null)
            {
                _shadowImg = gameObject.transform.FindChild("ShadowImg").GetComponent<Image>();
            }
            _shadowImg.enabled = false;
            IsConnectionChecked = false;

            PurchaseHelper.OpenStore();
        }

        public void ShowShadow()
        {
            _shadowImg.enabled = true;
        }

        private void HideButtons()
        {
            // The button list is built once from all child ShopItemButtons. The true argument
            // includes inactive ones, so buttons hidden earlier are still found.
            if(_buttons == null)
            {
                var list = new List<ShopItemButton>();
                foreach (ShopItemButton b in gameObject.transform.GetComponentsInChildren<ShopItemButton>(true))
                {
                    list.Add(b);
                }
                _buttons = list;
            }

            for (int i = 0; i < _buttons.Count; i++)
            {
                ShopItemButton b = _buttons[i];
                b.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Makes each button visible and lets it run its own CheckPurchase. The freebombs button is
        /// the exception: it is visible only while AdHelper reports a video.
        /// </summary>
        public void OnPurchased()
        {
            for (int i = 0; i < _buttons.Count; i++)
            {
                ShopItemButton b = _buttons[i];
                if (b.Type == PurchaseType.freebombs)
                {
                    b.gameObject.SetActive(AdHelper.HasVideo());
                }
                else
                {
                    b.gameObject.SetActive(true);
                }

                b.CheckPurchase();
            }
        }
    }
}
