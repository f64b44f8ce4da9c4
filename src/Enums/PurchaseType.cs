namespace Assets.Game.Enums
{
    /// <summary>
    /// Shop items; the name is the store's product id. The packs are 2 to 5 in growing size.
    /// </summary>
    public enum PurchaseType
    {
        freebombs = 0,
        disableads = 1,
        bombpack5 = 2,
        bombpack10 = 3,
        bombpack30 = 4,
        bombpack60 = 5
    }
}
