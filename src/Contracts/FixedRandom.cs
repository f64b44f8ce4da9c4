using Assets.Game.Enums;
using System;
using UnityEngine;

namespace Assets.Game.Contracts
{
    /// <summary>
    /// Псевдо- случайное получение после запуска игры или после прервывания((взрыва или нажатия) - по сути итерация
    /// </summary>
    public class FixedRandom
    {
        /// <summary>
        /// Псевдо- случайное получение после запуска игры или после прервывания((взрыва или нажатия) - по сути итерация
        /// </summary>
        private System.Random _rnd;
        /// <summary>
        /// Максимальное число дублей the same type typeId подряд
        /// </summary>
        private int _maxDublicateCount;
        /// <summary>
        /// Type of the current run of equal draws and its length, used to cap repeats.
        /// </summary>
        private int _dublicateId;
        private int _dublicateCount;

        /// <param name="seed">Фиксированно для одного и тогоже запуска игры для прерывания взрывом и нажатием</param>
        public FixedRandom(int seed, int maxDublicateCount)
        {
            _maxDublicateCount = maxDublicateCount;
            _dublicateId = -1;
            _dublicateCount = 0;
            _rnd = new System.Random(seed);
        }

        /// <summary>
        /// Makes up to 40 draws. A draw is skipped if TypeExistInGame refuses it while
        /// isPressVisible, or if it makes the run exceed the maximum. Rejected repeats still
        /// lengthen the run. With a maximum of 2, the draws 3, 3, 3 reject the third 3, and a
        /// following 5 restarts the run at 1.
        /// </summary>
        public int NextFromQueue(int from, int to, bool isPressVisible)
        {
            int limit = 40;
            for (var i = 0; i < limit; i += 1)
            {
                int typeId = NextInt(from, to);
                if (isPressVisible && !BallCollection.TypeExistInGame(typeId))
                    continue;

                if (_dublicateId == -1 || _dublicateId == typeId)
                    _dublicateCount += 1;
                else
                    _dublicateCount = 1;

                _dublicateId = typeId;

                if (_dublicateCount <= _maxDublicateCount)
                    return typeId;
            }
            // Returns the last recorded type, which is -1 if no draw passed the type filter.
            Debug.Log("Alarm get typeId");
            return _dublicateId;
        }

        public int NextInt(int from, int to)
        {
            // The upper bound is exclusive. The same seed replays the same sequence.
            return _rnd.Next(from, to);
        }
    }
}
