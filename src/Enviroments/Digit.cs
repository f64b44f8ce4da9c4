/*
 * Shows a score number in a given colour at a point, then hides its game object once 1.5 seconds
 * of wall-clock time have passed since the last SetScore.
 */
using System;
using UnityEngine;
using TMPro;

namespace Assets.Game.Enviroments
{
    public class Digit : MonoBehaviour
    {
        private Transform _tr;
        private TextMeshPro _text;
        private DateTime _startTime;

        private void Update()
        {
            if((DateTime.Now - _startTime).TotalMilliseconds > 1500)
            {
                gameObject.SetActive(false);
            }
        }

        public void SetScore(Vector2 position, int score, Color color)
        {
            // Components are cached on the first call; the z position is kept from the current
            // transform.
            if(_tr == null)
            {
                _tr = gameObject.transform;
            }
            if(_text == null)
            {
                _text = _tr.GetComponent<TextMeshPro>();
            }
            _text.text = score.ToString();
            _text.color = color;
            _tr.position = new Vector3(position.x, position.y, _tr.position.z);
            _startTime = DateTime.Now;
        }
    }
}
