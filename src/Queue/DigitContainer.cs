/*
 * Keeps the Digit objects found among this object's children as a pool and shows the first
 * inactive one with a score, a position and a colour.
 */
using Assets.Game.Enviroments;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Queue
{
    public class DigitContainer : MonoBehaviour
    {
        public static DigitContainer Instanse;

        private List<Digit> _digits = new List<Digit>();

        void Start()
        {
            Instanse = this;

            if(_digits.Count == 0)
            {
                foreach (Transform t in gameObject.transform)
                {
                    _digits.Add(t.GetComponent<Digit>());
                }
            }
        }


        /// <summary>
        /// Takes the first inactive digit in child order. If every digit is already active, nothing
        /// is shown.
        /// </summary>
        public void AppendDigit(Vector2 pos, int score, Color color)
        {
            foreach(var digit in _digits)
            {
                if(digit.gameObject.activeSelf)
                {
                    continue;
                }

                digit.gameObject.SetActive(true);
                digit.SetScore(pos, score, color);

                break;
            }
        }
    }
}
