using Assets.Game.Enums;
using Assets.Game.UI.Frames;

namespace Assets.Game.Tools
{
    /// <summary>
    /// The shop's store; a product id is the PurchaseType name. Nothing is granted unless the store
    /// reports the purchase done.
    /// </summary>
    public static class PurchaseHelper
    {
        public static bool IsConnected
        {
            get { return Billing.IsConnected; }
        }

        public static void OpenStore()
        {
            Billing.Connect();
        }

        public static bool IsPurchased(PurchaseType type)
        {
            return Billing.IsPurchased(type.ToString());
        }

        public static void Purchase(PurchaseType type)
        {
            if (!Billing.Purchase(type.ToString()))
            {
                return;
            }

            switch (type)
            {
                case PurchaseType.disableads:
                    GamePrefs.IsDisabledAds = true;
                    break;
                case PurchaseType.bombpack5:
                    AddBombs(5);
                    break;
                case PurchaseType.bombpack10:
                    AddBombs(10);
                    break;
                case PurchaseType.bombpack30:
                    AddBombs(30);
                    break;
                case PurchaseType.bombpack60:
                    AddBombs(60);
                    break;
            }

            if (ShopFrame.Instanse != null)
            {
                ShopFrame.Instanse.OnPurchased();
            }
        }

        /// <summary>
        /// A pack holds as many electro balls as bombs.
        /// </summary>
        private static void AddBombs(int count)
        {
            GamePrefs.BombCount += count;
            GamePrefs.ElectroCount += count;
        }
    }
}
