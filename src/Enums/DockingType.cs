/*
 * Names a docking side: Left or Right, or None.
 */
namespace Assets.Game.Enums
{
    public enum DockingType
    {
        None,
        Left,
        Right
    }
}
