/*
 * Fades a TextMeshPro label's alpha between MinUpAndDown and 1 on a sine wave, keeping the
 * original RGB. At the default Speed of 100 degrees per second, one cycle takes 3.6 s.
 */
using UnityEngine;
using TMPro;

namespace Assets.Game.UI.Animations
{
    public class TextColorAnimation : MonoBehaviour
    {
        float angle;
        TextMeshProUGUI _text;
        Color _beginColor;
        public float Speed = 100f;
        public float MinUpAndDown = 0.9f;
        float toRadians = Mathf.PI / 180f;
        void Start()
        {
            _text = gameObject.GetComponent<TextMeshProUGUI>();
            _beginColor = _text.color;
        }

        // Update is called once per frame
        void Update()
        {
            angle += Speed * Time.deltaTime;
            if (angle > 360)
                angle = angle - 360f;

            // Maps the sine from −1..1 to 0..1 and then onto MinUpAndDown..1; with 0.9, a sine of
            // −1 gives alpha 0.9 and a sine of 1 gives 1.0.
            float delta = (1 + Mathf.Sin(angle * toRadians)) / 2;
            delta = MinUpAndDown + delta * (1 - MinUpAndDown);
            _text.color = new Color(_beginColor.r, _beginColor.g, _beginColor.b, delta);
        }
    }
}
