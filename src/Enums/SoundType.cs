namespace Assets.Game.Enums
{
    /// <summary>
    /// Sound effects; each clip in Audio/SoundMerge carries one of these names, and combo clips are
    /// named Combo1, Combo2 and so on.
    /// </summary>
    public enum SoundType
    {
        Hit,
        HitEmpty,
        Splash,
        BombTick,
        Fon,
        Combo,
        Boom,
        BombBoom,
        ElectroBoom,
        MechTick,
        WallHit,
        Star_0,
        Star_1,
        Star_2,
        Loss,
        LevelComplete,
        Pegi3
    }
}
