namespace Assets.Game.Enums
{
    /// <summary>
    /// Engine layer numbers, clear of the built-in layers 0 to 7.
    /// </summary>
    public enum LayerType
    {
        Balls = 8,
        Queue = 9,
        Queued = 10,
        WallCollision = 11,
        BeamCollision = 13
    }
}
