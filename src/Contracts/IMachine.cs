using System;

namespace Assets.Game.Contracts
{
    /// <summary>
    /// A step run from BallContainer.Update with the frame's shared timestamp.
    /// </summary>
    public interface IMachine
    {
        void OnUpdate(DateTime now);
    }
}
