/*
 * Spins its object around the Z axis at Speed degrees per second. It can start from a random
 * 45-degree step, and when IsChangeDirection is set it reverses direction every five seconds.
 */
using System;
using UnityEngine;

namespace Assets.Game.UI.Controls
{
    public class RotateButton : MonoBehaviour
    {
        public float Speed;
        public bool IsChangeDirection;
        public bool SetRandomRotation;

        private float _speedDirection;
        private DateTime _dt;

        private Transform _tr;

        private void Start()
        {
            this._tr = gameObject.transform;

            // Starts at -1 so that the ChangeDirection call below flips it to +1 and stamps the
            // timer.
            this._speedDirection = -1;
            if (this.SetRandomRotation)
            {
                // Random.Range with int bounds excludes the upper bound, so the start angle is 0,
                // 45, 90, 135 or 180 degrees.
                this._tr.localRotation = Quaternion.Euler(0, 0, 45 * UnityEngine.Random.Range(0, 5));
            }
            this.ChangeDirection();
        }


        private void ChangeDirection()
        {
            if (this._speedDirection < 0)
            {
                this._speedDirection = 1;
            }
            else
            {
                this._speedDirection = -1;
            }

            this._dt = DateTime.Now;
        }

        private void Update()
        {
            if (this.IsChangeDirection)
            {
                if ((DateTime.Now - this._dt).TotalSeconds > 5)
                {
                    this.ChangeDirection();
                }
            }


            this._tr.Rotate(0, 0, this.Speed * Time.deltaTime * this._speedDirection);
        }
    }
}
