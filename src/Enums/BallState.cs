namespace Assets.Game.Enums
{
    /// <summary>
    /// Where a ball is in its life. Queue and Game index the random generators, and a save stores
    /// the state as a byte.
    /// </summary>
    public enum BallState
    {
        Queue = 0,
        Game = 1,
        Dark,
        Dead,
        Disabled
    }
}
