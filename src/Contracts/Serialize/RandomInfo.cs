/*
 * Serializable random-state record; GameRandom nests a further RandomInfo.
 */
using Assets.Game.Enums;

namespace Assets.Game.Contracts.Serialize
{
    public class RandomInfo
    {
        public BallState State;
        public RandomInfo GameRandom;
        public int TypeCount;
        public int Seed;
        public int NextCount;
    }
}
