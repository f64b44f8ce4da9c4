namespace Assets.Game.Enums
{
    /// <summary>
    /// Localization keys of the praise shown under the stars: the first for one star, the second for
    /// two, any from the second on for three.
    /// </summary>
    public enum WinType
    {
        C_GIVE_MORE,
        C_DOING_GREAT,
        C_EXCELLENT,
        C_AWESOME,
        C_BRILLIANT,
        C_FANTASTIC,
        C_SUPERB,
        C_AMAZING,
        C_PERFECT,
        C_WONDERFUL,
        C_OUTSTANDING
    }
}
