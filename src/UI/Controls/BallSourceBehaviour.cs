/*
 * Ends the game when a ball touches this trigger. The colliding object's name is read as an index
 * into BallCollection.Balls.
 */
using UnityEngine;
using Assets.Game.Contracts;

namespace Assets.Game.UI.Controls
{
    public class BallSourceBehaviour : MonoBehaviour
    {
        void OnTriggerEnter2D(Collider2D collider)
        {
            int index;
            // Objects whose names are not numbers are ignored.
            if (!int.TryParse(collider.name, out index))
            {
                return;
            }
            Ball ball = BallCollection.Balls[index];
            // Balls from the queue are ignored. So is any ball whose GetAllJointCount, called with
            // a new list and 15, returns less than 15.
            if (ball.IsFromQueue || ball.Joints.GetAllJointCount(new System.Collections.Generic.List<JointCollection>(), 15) < 15)
                return;
            BallContainer.Instanse.EndGame(!BallCollection.IsBallNotFound());
        }
    }
}
