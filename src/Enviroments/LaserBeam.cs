/*
 * Draws an aiming beam from this object toward a screen point, bouncing off walls for up to four
 * segments, each drawn by one child LineRenderer. GetWorldPosition and RayUpdate run RayBegin
 * lazily, which caches the transform, the lines and a start time. RayUpdate then draws one segment
 * at a time through RayNext, which asks Hit for the nearest wall or beam collider and reports
 * whether the beam bounces. With IsCalcMinCollider set, each segment also stores the ball it
 * strikes in MinColliderBall, and Distanse sums the segment lengths. RayEnd hides every line and
 * resets the state.
 */
using Assets.Game.Contracts;
using Assets.Game.Enums;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Enviroments
{
    public class LaserBeam : MonoBehaviour
    {
        /// <summary>
        /// Set by RayBegin and cleared by RayEnd. While it is false, the next GetWorldPosition or
        /// RayUpdate call runs RayBegin again and restarts the 300 ms delay.
        /// </summary>
        private bool _isRayBegin = false;

        private Transform _tr;

        /// <summary>
        /// One LineRenderer per child, in child order, and index i draws segment i. RayNext and the
        /// hide loop index up to 3, so four children are needed.
        /// </summary>
        private List<LineRenderer> _lines = new List<LineRenderer>();

        /// <summary>
        /// Time of the latest RayBegin. Without IsCalcMinCollider, RayUpdate draws nothing until
        /// 300 ms have passed since this time.
        /// </summary>
        private DateTime _rayBeginTime;
        
        /// <summary>
        /// Horizontal offset for two side rays cast either side of the main ray, a little over half
        /// a ball wide. For example, a BallSize of 0.9 gives 0.5.
        /// </summary>
        private Vector2 _rayHalfSizeOffset;

        public bool IsCalcMinCollider;

        public Ball MinColliderBall;

        /// <summary>
        /// Total world length of all segments drawn by the latest RayUpdate.
        /// </summary>
        public float Distanse;

        public Camera GameCamera;

        public Vector3 GetWorldPosition()
        {
            if (!_isRayBegin)
            {
                RayBegin();
                _isRayBegin = true;
            }

            return _tr.position;
        }

        /// <summary>
        /// The transform and lines are cached only once, so a later begin after RayEnd only
        /// refreshes the start time and the offset.
        /// </summary>
        private void RayBegin()
        {
            if (_tr == null)
            {
                _tr = gameObject.transform;
            }

            if(_lines.Count == 0)
            {
                // Enumerating a Transform visits its direct children.
                foreach (Transform t in _tr)
                {
                    _lines.Add(t.GetComponent<LineRenderer>());
                }
            }

            _rayBeginTime = DateTime.Now;
            _rayHalfSizeOffset = new Vector2(BallContainer.Instanse.BallSize / 1.8f, 0);

            _isRayBegin = true;
        }

        public void RayUpdate(Vector2 screenPositionFrom)
        {
            if (!_isRayBegin)
            {
                RayBegin();
                _isRayBegin = true;
            }

            if (!IsCalcMinCollider)
            {
                if ((DateTime.Now - _rayBeginTime).TotalMilliseconds < 300)
                {
                    return;
                }
            }
            else
            {
                // Cleared first, so a beam that strikes no ball leaves no earlier selection
                // behind.
                MinColliderBall = null;
            }

            Distanse = 0;

            // The direction is worked out in screen space, from this object's projected position
            // toward the pointer. It is then used unchanged for casts that start at the object's
            // world position.
            Vector2 posFrom = GameCamera.WorldToScreenPoint(_tr.position);
            Vector2 dir = (screenPositionFrom - posFrom).normalized;
            Vector2 posTo = _tr.position;

            int i;
            for (i = 0; i < 4; i++) //Не более 4 Коллизий 
            {
                // RayNext returns true only when a segment ends on a wall. A miss or a hit on the
                // beam layer stops the bouncing.
                if (!RayNext(posTo, dir, i, out posTo))
                {
                    break;
                }

                // Mirroring x reflects the beam off a vertical wall. For example, (0.6, 0.8)
                // becomes (-0.6, 0.8).
                dir = new Vector2(dir.x * -1, dir.y);
            }

            // Hides the segments after the one that stopped the loop. When all four segments
            // bounced, i is 4, so the loop starts at 5 and hides nothing.
            for(i = i+1; i < 4; i++)
            {
                _lines[i].gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Casts against the wall and beam layers for up to 1000 units and scans every hit for the
        /// smallest distance. On no hit it returns false with a default hit.
        /// </summary>
        private bool Hit(Vector2 posFrom, Vector2 direction, out RaycastHit2D minHit)
        {
            RaycastHit2D[] hits = Physics2D.RaycastAll(posFrom, direction, 1000, LayerMask.GetMask(new string[] { LayerType.WallCollision.ToString(), LayerType.BeamCollision.ToString() }));

            if (hits.Length == 0)
            {
                minHit = new RaycastHit2D();
                return false;
            }

            minHit = hits[0];

            for(int i = 1; i < hits.Length; i++)
            {
                if(hits[i].distance < minHit.distance)
                {
                    minHit = hits[i];
                }
            }

            return true;
        }

        /// <summary>
        /// Draws segment index from posFrom to the nearest hit and returns true only if that hit
        /// was on the wall layer. On a miss it hides the segment, leaves posTo at zero and returns
        /// false.
        /// </summary>
        private bool RayNext(Vector2 posFrom, Vector2 direction, int index, out Vector2 posTo)
        {
            posTo = Vector2.zero;

            RaycastHit2D hit;
            if (!Hit(posFrom, direction, out hit))
            {
                _lines[index].gameObject.SetActive(false);
                return false;
            }

            if (IsCalcMinCollider)
            {
                // The ball that was hit stays selected only if neither side ray meets a different,
                // unjoined ball closer than the main hit.
                MinColliderBall = GetBallFromHit(hit);

                RaycastHit2D hit2;
                if (MinColliderBall != null && Hit(posFrom - _rayHalfSizeOffset, direction, out hit2) && hit.distance > hit2.distance && IsNotEqualBall(hit2, MinColliderBall))
                {
                    MinColliderBall = null;
                }

                if (MinColliderBall != null && Hit(posFrom + _rayHalfSizeOffset, direction, out hit2) && hit.distance > hit2.distance && IsNotEqualBall(hit2, MinColliderBall))
                {
                    MinColliderBall = null;
                }

                if (MinColliderBall != null)
                {
                    MinColliderBall.SetAsSelected(true);
                }
            }

            // Summed across segments and reset to 0 at the start of each RayUpdate.
            Distanse += hit.distance;
            posTo = posFrom + (direction * hit.distance);

            _lines[index].gameObject.SetActive(true);
            _lines[index].SetPosition(0, posFrom);
            _lines[index].SetPosition(1, posTo);
            _lines[index].transform.position = posTo;

            // Compares the layer index with the enum value, so LayerType values must equal Unity
            // layer numbers.
            return hit.collider.gameObject.layer == (int)LayerType.WallCollision;
        }

        /// <summary>
        /// True only when the hit's parent name parses as an id, that id differs from ball, and
        /// ball has no joint to it. Hits on anything other than a ball return false, so they never
        /// clear the selection.
        /// </summary>
        private bool IsNotEqualBall(RaycastHit2D hit, Ball ball)
        {
            int newId;

            if (hit.collider.transform.parent != null && int.TryParse(hit.collider.transform.parent.name, out newId))
            {
                if (newId != ball.Id)
                {
                    return !ball.Joints.ContainsJoint(newId);
                }
            }

            return false;
        }

        /// <summary>
        /// A ball is recognised by its collider's parent being named with the ball's numeric id,
        /// which indexes BallCollection.Balls.
        /// </summary>
        private Ball GetBallFromHit(RaycastHit2D hit)
        {
            int id;

            if(hit.collider.transform.parent != null && int.TryParse(hit.collider.transform.parent.name, out id)) 
            {
                return BallCollection.Balls[id];
            }

            return null;
        }

        /// <summary>
        /// Clearing _isRayBegin makes the next update run RayBegin again, which restarts the 300 ms
        /// delay.
        /// </summary>
        public void RayEnd()
        {
            for (int i = 0; i < _lines.Count; i++)
            {
                _lines[i].gameObject.SetActive(false);
            }

            _isRayBegin = false;
        }
    }
}
