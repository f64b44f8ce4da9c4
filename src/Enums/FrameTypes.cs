namespace Assets.Game.Enums
{
    /// <summary>
    /// Frames of the frame canvas, named like its children. BottomFrame is lowest, so CloseAll
    /// reports the screen above it rather than the bar.
    /// </summary>
    public enum FrameTypes
    {
        BottomFrame = 0,
        PegiFrame,
        SplashFrame,
        GameFrame,
        TutorFrame,
        LevelsFrame,
        ShopFrame,
        SettingsFrame,
        LanguageFrame,
        WinFrame,
        LoseFrame
    }
}
