namespace Assets.Game.Enums
{
    /// <summary>
    /// Three-letter names of the LanguageCode languages, in the same order.
    /// </summary>
    public enum LanguageIsoEnum
    {
        ENG,
        ARA,
        FRA,
        DEU,
        IND,
        ITA,
        JPN,
        KOR,
        POL,
        POR,
        RUS,
        SPA,
        THA,
        HIN,
        MSA,
        TUR
    }
}
