using System;
using System.Collections.Generic;
using Assets.Game.Contracts.Serialize;
using Assets.Game.Enums;

namespace Assets.Game.Contracts
{
    /// <summary>
    /// Picks ball types for one ball state. Every draw is its own FixedRandom iteration seeded from
    /// Seed and NextCount, so a generator restored from its RandomInfo goes on with the same
    /// sequence.
    /// </summary>
    public class RandomBalls
    {
        private readonly BallState _state;
        private readonly RandomBalls _gameRandom;
        private readonly int _typeCount;
        private readonly int _seed;
        private int _nextCount;

        /// <param name="gameRandom">Picks for the queue when no type passes its filter; may be null.</param>
        public RandomBalls(int levelId, BallState state, RandomBalls gameRandom)
            : this(state, gameRandom, Math.Min(7, 4 + levelId / 10), UnityEngine.Random.Range(0, int.MaxValue), 0)
        {
        }

        private RandomBalls(BallState state, RandomBalls gameRandom, int typeCount, int seed, int nextCount)
        {
            _state = state;
            _gameRandom = gameRandom;
            // Four colours at first, one more every ten levels, at most seven; type 7 is the dark
            // ball and is never drawn.
            _typeCount = typeCount;
            _seed = seed;
            _nextCount = nextCount;
        }

        /// <summary>
        /// Draws a type below TypeCount. While isPressVisible only types that TypeExistInGame allows
        /// are drawn. With types (the first rows), the draw avoids the neighbours' types as far as
        /// the colours allow: types[index-1], the left ball of this row, and types[index] and
        /// types[index+1], the row before.
        /// </summary>
        public int NextTypeId(bool isPressVisible, int[] types, int index)
        {
            // Mixing the draw number into the seed keeps neighbouring iterations unrelated.
            int seed = unchecked((_seed + _nextCount) * -1640531535);
            var random = new FixedRandom(seed ^ (seed >> 15), 1);
            _nextCount++;

            int typeId = random.NextFromQueue(0, _typeCount, isPressVisible);
            if (types != null)
            {
                var free = new List<int>();
                for (int t = 0; t < _typeCount; t++)
                {
                    bool neighbour = (index > 0 && types[index - 1] == t) || types[index] == t || (index + 1 < types.Length && types[index + 1] == t);
                    if (!neighbour && (!isPressVisible || BallCollection.TypeExistInGame(t)))
                    {
                        free.Add(t);
                    }
                }
                if (free.Count > 0)
                {
                    typeId = free[random.NextInt(0, free.Count)];
                }
            }

            if (typeId < 0)
            {
                // No type passed the filter: the nested game generator, or else this iteration,
                // picks one unfiltered.
                typeId = _gameRandom != null ? _gameRandom.NextTypeId(false, null, index) : random.NextInt(0, _typeCount);
            }

            return typeId;
        }

        public RandomInfo Serialize()
        {
            return new RandomInfo
            {
                State = _state,
                GameRandom = _gameRandom == null ? null : _gameRandom.Serialize(),
                TypeCount = _typeCount,
                Seed = _seed,
                NextCount = _nextCount
            };
        }

        public static RandomBalls Deserialize(RandomInfo info)
        {
            if (info == null)
            {
                return null;
            }

            return new RandomBalls(info.State, Deserialize(info.GameRandom), info.TypeCount, info.Seed, info.NextCount);
        }
    }
}
