namespace Assets.Game.UI.Tests.Enums
{
    /// <summary>
    /// Steps of the automatic level tester.
    /// </summary>
    public enum AutoState
    {
        Begin,
        LaserBeamCheck,
        WaitBegin,
        Wait,
        Force,
        EndGame
    }
}
