/*
 * Shop button that shows the label and sold marker for one PurchaseType and starts its purchase.
 * CheckPurchase finds the child controls, may replace Type with a pack not yet bought, and
 * refreshes the text and sold state, so it has to run before clicks act sensibly. OnButtonClick
 * does nothing until ShopFrame reports that its connection has been checked.
 */
using System;
using Assets.Game.Enums;
using Assets.Game.Tools;
using Assets.Game.UI.Frames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.UI.Controls
{
    public class ShopItemButton : MonoBehaviour
    {
        private Image _soldImg;

        private TextMeshProUGUI _text;
        public PurchaseType Type;

        public void CheckPurchase()
        {
            if (this._text == null)
            {
                this._text = this.gameObject.transform.FindChild("Text").GetComponent<TextMeshProUGUI>();
            }

            if (this._soldImg == null)
            {
                this._soldImg = this.gameObject.transform.FindChild("Sold").GetComponent<Image>();
            }

            // For any Type above disableads, the button takes the first underlying value from 2 to
            // 5 that is not yet purchased, and falls back to bombpack60 when all of them are
            // bought.
            if (this.Type > PurchaseType.disableads)
            {
                this.Type = PurchaseType.bombpack60;
                for (byte i = 2; i < 6; i++)
                {
                    PurchaseType type = (PurchaseType)i;
                    if (!PurchaseHelper.IsPurchased(type))
                    {
                        this.Type = type;
                        break;
                    }
                }
            }

            this.RefreshText();
            // The sold marker follows the final Type, so a fallback pack that is already owned
            // shows as sold.
            this._soldImg.enabled = PurchaseHelper.IsPurchased(this.Type);
        }

        private void RefreshText()
        {
            switch (this.Type)
            {
                case PurchaseType.disableads:
                    this._text.text = TranslateHelper.GetTextValue("Menu_DisableAds");
                    break;
                case PurchaseType.freebombs:
                    this._text.text = TranslateHelper.GetTextValue("Menu_Gifts");
                    break;
                case PurchaseType.bombpack5:
                case PurchaseType.bombpack10:
                case PurchaseType.bombpack30:
                case PurchaseType.bombpack60:
                    // Pack keys are built from the enum name, so bombpack10 reads the key
                    // iap_bombpack10.
                    this._text.text = TranslateHelper.GetTextValue("iap_" + this.Type);
                    break;
                default:
                    Debug.Log(Type + " not found");
                    break;
            }
        }

        public void OnButtonClick()
        {
            if (ShopFrame.Instanse == null || !ShopFrame.Instanse.IsConnectionChecked)
            {
                return;
            }

            switch (this.Type)
            {
                case PurchaseType.freebombs:
                {
                    // A free-bombs click only shows a Chartboost video; nothing more happens
                    // whether it plays or not.
                    if (AdHelper.ShowChartboostVideo())
                    {
                        return;
                    }

                    break;
                }
                default:

                    // Items that are already owned are not bought again.
                    if (PurchaseHelper.IsPurchased(this.Type))
                    {
                        return;
                    }

                    PurchaseHelper.Purchase(this.Type);
                    break;
            }
        }
    }
}
