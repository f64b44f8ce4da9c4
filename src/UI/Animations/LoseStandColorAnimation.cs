/*
 * Pulses an Image's brightness by adding the same sine offset, up to ±0.18, to its red, green and
 * blue. At 100 degrees per second one pulse takes 3.6 s.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Assets.Game.UI.Animations
{
    public class LoseStandColorAnimation : MonoBehaviour
    {
        float angle;
        Vector3 _beginPos;
        Image _img;
        Color _beginColor;
        float maxUpAndDown = 0.18f;
        float speed = 100f;
        float toRadians = Mathf.PI / 180f;
        void Start()
        {
            _img = gameObject.GetComponent<Image>();
            // The colour is captured once, so each frame's offset is applied to the original
            // colour and not added on top of the last one.
            _beginColor = _img.color;
        }

        // Update is called once per frame
        void Update()
        {
            angle += speed * Time.deltaTime;
            if (angle > 360)
                angle = angle - 360f;

            float delta = maxUpAndDown * Mathf.Sin(angle * toRadians);
            // The three-argument Color constructor sets alpha to 1, so any starting transparency
            // is replaced.
            _img.color = new Color(_beginColor.r + delta, _beginColor.g + delta, _beginColor.b + delta);
        }
    }
}
