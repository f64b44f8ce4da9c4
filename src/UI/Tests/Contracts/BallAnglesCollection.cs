/*
 * Records, for each ball Id, the closest distance at which the aiming sweep hit that ball and the
 * angle of that hit. CheckAngle fills the records during a sweep. GetForceAngle then picks a shot
 * angle, preferring a ball of the requested type and otherwise the farthest recorded ball. Clear
 * empties every record and deselects all balls before the next sweep.
 */
namespace Assets.Game.UI.Tests.Contracts
{
    using Assets.Game.Contracts;

    public class BallAnglesCollection
    {
        /// <summary>
        /// Indexed directly by ball.Id, so Ids must be below BallCollection.MaxBallCount.
        /// </summary>
        private DistanseAngle[] _balls = new DistanseAngle[BallCollection.MaxBallCount];

        /// <summary>
        /// The first pass returns the angle of the first record, in Id order, whose type matches.
        /// The second pass falls back to the record with the largest stored distance. It returns -1
        /// when nothing is recorded. Example: given type 2 at distance 40 and type 3 at distance
        /// 90, a request for type 5 returns the type-3 angle.
        /// </summary>
        public float GetForceAngle(int typeId)
        {
            for (int i = 0; i < _balls.Length; i++)
            {
                DistanseAngle ball = _balls[i];
                if (ball == null || ball.IsEmpty == true)
                {
                    continue;
                }

                if (ball.TypeId == typeId)
                {
                    return ball.Angle;
                }
            }

            float maxDistanse = 0f;
            DistanseAngle maxBall = null;

            for (int j = 0; j < _balls.Length; j++)
            {
                DistanseAngle ball = _balls[j];
                if (ball == null || ball.IsEmpty == true)
                {
                    continue;
                }

                if (ball.Distanse > maxDistanse)
                {
                    maxDistanse = ball.Distanse;
                    maxBall = ball;
                }
            }

            if (maxBall == null)
            {
                return -1f;
            }

            return maxBall.Angle;
        }

        public void CheckAngle(Ball ball, float distanse, int angle)
        {
            if (_balls[ball.Id] == null)
            {
                // A new record is cleared immediately, so its distance is float.MaxValue and the
                // first Check always stores its values.
                _balls[ball.Id] = new DistanseAngle();
                _balls[ball.Id].Clear();
            }

            _balls[ball.Id].Check(distanse, angle, ball.TypeId);
        }

        public void Clear()
        {
            for (int i = 0; i < _balls.Length; i++)
            {
                if (_balls[i] != null)
                {
                    _balls[i].Clear();
                }
            }

            // Selection is reset on every live ball, not only the ones that have records.
            Ball[] balls = BallCollection.Balls;
            for (int i = 0; i < balls.Length; i++)
            {
                Ball ball = balls[i];
                if (ball != null)
                {
                    ball.SetAsSelected(false);
                }
            }
        }
    }
}
