namespace Assets.Game.Enums
{
    /// <summary>
    /// Special kind of a ball; a later value is stronger.
    /// </summary>
    public enum SpecState
    {
        None,
        Simple,
        Bomb,
        Electro,
        Force
    }
}
