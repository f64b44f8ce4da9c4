/*
 * When a ball that came from the queue hits this wall, the ball is reflected and the wall sound
 * plays. A collision is ignored when the other object's name does not parse as a ball id.
 */
using Assets.Game.Contracts;
using Assets.Game.Enums;
using Assets.Game.Helpers;
using UnityEngine;

namespace Assets.Game.Enviroments
{
    public class Wall : MonoBehaviour
    {

        public void OnCollisionEnter2D(Collision2D collision)
        {
            int ballId;
            if (!int.TryParse(collision.gameObject.name, out ballId))
            {
                return;
            }

            Ball ball = BallCollection.Balls[ballId];
            if (ball != null && ball.IsFromQueue)
            {
                ball.PhysReflection();

                PlayWall(ball.GetWorldPosition().y);
            }
        }

        public void PlayWall(float yPos)
        {
            AudioHelper.PlaySound(SoundType.WallHit);
        }
    }
}
