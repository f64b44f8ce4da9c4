/*
 * Runs BallCollection.SpecBallCheck at most every 500 ms, throttled by MachineBase.
 */
using Assets.Game.Contracts;
using Assets.Game.Machines.Base;

namespace Assets.Game.Machines
{
    public class SpecBallMachine : MachineBase
    {
        public SpecBallMachine() : base(500)
        {
        }

        protected override void OnUpdate()
        {
            BallCollection.SpecBallCheck();
        }
    }
}
