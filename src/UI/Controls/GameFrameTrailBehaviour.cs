/*
 * Moves one sprite along a list of points, segment by segment. Every other segment runs 10 units
 * lower and uses the second sprite. InitTrail must run before the first Update, because it sets
 * the points, start time, speed and renderer. At the end of the path the trail waits a random time
 * and restarts with a new random speed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Assets.Game.UI.Controls
{
    public class GameFrameTrailBehaviour : MonoBehaviour
    {
        List<Transform> _points;
        DateTime _startTime;
        int _currentPointIndex;
        Transform _tr;
        float _speed;
        /// <summary>
        /// Vertical offset that separates the two alternating kinds of segment.
        /// </summary>
        readonly static Vector3 _yOffset = new Vector3(0, 10);

        Sprite _sprite1, _sprite2;
        SpriteRenderer _renderer;
        bool _isNextSprite;

        void Update()
        {
            // Waits on wall-clock time, so the delay ignores Time.timeScale.
            if (DateTime.Now < _startTime)
                return;

            // Needs at least two points, because it always looks one point ahead.
            Vector3 target = _points[_currentPointIndex + 1].position;
            if (!_isNextSprite)
                target -= _yOffset;
            float maxDistance = _speed * Time.deltaTime;
            _tr.position = Vector3.MoveTowards(_tr.position, target, maxDistance);

            // MoveTowards lands exactly on the target once it is within one step, so this
            // comparison is reached.
            if (_tr.position == target)
                TrackNextPoint();
        }

        public void InitTrail(Sprite sprite1, Sprite sprite2, List<Transform> points, int delayMs, float speed)
        {
            _points = points;
            _tr = gameObject.transform;
            _renderer = _tr.GetComponent<SpriteRenderer>();
            // Adds a random extra 0–4999 ms to delayMs, so trails that start together spread out.
            _startTime = DateTime.Now.AddMilliseconds(UnityEngine.Random.Range(0, 5000)).AddMilliseconds(delayMs);
            _speed = speed;
            _currentPointIndex = 0;
            _tr.position = _points[_currentPointIndex].position;
            _sprite1 = sprite1;
            _sprite2 = sprite2;
            _renderer.sprite = sprite1;
            _isNextSprite = false;
        }

        void TrackNextPoint()
        {
            _currentPointIndex++;
            // Reaching the last point restarts from point 0 after a 700–1499 ms pause, with a new
            // speed. Point 0 is then entered with the first-sprite offset.
            if (_currentPointIndex >= _points.Count - 1)
            {
                _currentPointIndex = 0;
                _startTime = DateTime.Now.AddMilliseconds(UnityEngine.Random.Range(700, 1500));
                _isNextSprite = false;
                _speed = UnityEngine.Random.Range(30, 300);
            }
            else
            {
                _isNextSprite = !_isNextSprite;
            }

            // A second-sprite segment starts exactly on its point. A first-sprite segment starts
            // 10 units above and ends 10 units below, so it spans 20 units more than the points
            // do.
            if (_isNextSprite)
                _tr.position = _points[_currentPointIndex].position;
            else
                _tr.position = _points[_currentPointIndex].position + _yOffset;

            _renderer.sprite = _isNextSprite ? _sprite2 : _sprite1;
        }
    }
}
