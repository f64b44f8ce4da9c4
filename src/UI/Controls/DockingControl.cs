/*
 * Moves a UI element sideways so it keeps its distance from the left or right edge when the canvas
 * is wider or narrower than the 480-unit layout width. The move happens once, in Start.
 */
using Assets.Game.Enums;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.UI.Controls
{
    public class DockingControl : MonoBehaviour
    {
        const float PrevWidth = 480f;
        const float PrevHeight = 854f;
        RectTransform _canvasRect;
        bool _isDocked;

        public DockingType Type;
        void Start()
        {
            _canvasRect = gameObject.GetComponentInParent<Canvas>().gameObject.GetComponent<RectTransform>();
            Dock();
        }

        void Dock()
        {
            if (_isDocked)
                return;

            if (Type != DockingType.None)
            {
                Vector2 canvasSize = _canvasRect.sizeDelta;
                Vector2 pos = gameObject.GetComponent<RectTransform>().anchoredPosition;

                switch (Type)
                {
                    case DockingType.Right:
                        {
                            // Right docking: with pos.x 200, deltaRight = 240 − 200 = 40 from the
                            // right edge; on a 600-wide canvas the new x is 300 − 40 = 260.
                            float deltaRight = PrevWidth / 2 - pos.x;
                            float maxOffset = canvasSize.x / 2 - deltaRight;
                            gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(maxOffset, pos.y);
                            break;
                        }
                    case DockingType.Left:
                        {
                            // Left docking: with pos.x −200, deltaLeft = 240 − 200 = 40 from the
                            // left edge; on a 600-wide canvas the new x is 40 − 300 = −260.
                            float deltaLeft = PrevWidth / 2 + pos.x;
                            float maxOffset = deltaLeft - canvasSize.x / 2;
                            gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(maxOffset, pos.y);
                            break;
                        }
                }
            }

            // Set even when Type is None, so Dock never moves the element twice.
            _isDocked = true;
        }
    }
}
