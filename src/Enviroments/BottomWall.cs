/*
 * When a collider whose name parses as a ball id enters this trigger, that ball is rendered dead
 * through its joints; colliders with other names are ignored.
 */
using Assets.Game.Contracts;
using UnityEngine;

namespace Assets.Game.Enviroments
{
    public class BottomWall : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D collider)
        {
            int id;
            if (!int.TryParse(collider.name, out id))
                return;

            Ball ball = BallCollection.Balls[id];
            if (ball != null)
            {
                ball.Joints.RenderAsDead(ball.SpecState, false);
            }
        }
    }  
}
