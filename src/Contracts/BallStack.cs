using Assets.Game.Enums;
using UnityEngine;

namespace Assets.Game.Contracts
{
    /// <summary>
    /// Стек удаляемых шариков
    /// </summary>
    public class BallStack
    {
        public int Count;
        public Ball[] Balls = new Ball[BallCollection.MaxBallCount];

        public BallStack()
        {
        }

        /// <summary>
        /// Old references stay in Balls but are ignored past Count.
        /// </summary>
        public void Clear()
        {
            Count = 0;
        }

        /// <summary>
        /// Holds at most MaxBallCount pushes between Clears.
        /// </summary>
        public void Push(Ball ball)
        {
            Balls[Count] = ball;
            Count += 1;
        }

        public Ball Pop()
        {
            // Callers must ensure Count is above 0.
            Count--;
            return Balls[Count];
        }
    }
}
