/*
 * Tracks a set of ball Ids in an array of MaxBallCount entries with linear-search membership.
 * Clear only resets the count, so one instance can be reused across searches without allocating.
 */
using UnityEngine;

namespace Assets.Game.Contracts
{
    /// <summary>
    /// Структура для избежения дублирования Id-ов для поиска шариков
    /// </summary>
    public class IdenityCollection
    {
        private int _count;
        private int[] _identities = new int[BallCollection.MaxBallCount];

        public IdenityCollection()
        {

        }

        public bool TryAppend(int id)
        {
            for (int i = 0; i < _count; i++)
            {
                if (_identities[i] == id)
                    return false;
            }
            _identities[_count] = id; 
            _count++;
            
            return true;
        }

        public void Clear()
        {
            _count = 0;
        }
    }
}
