namespace Assets.Game.Enums
{
    /// <summary>
    /// Localization codes, contiguous from 0 with tr last; LanguageIsoEnum lists the same languages
    /// in the same order.
    /// </summary>
    public enum LanguageCode
    {
        en,
        ar,
        fr,
        de,
        id,
        it,
        ja,
        ko,
        pl,
        pt,
        ru,
        es,
        th,
        hi,
        ms,
        tr
    }
}
