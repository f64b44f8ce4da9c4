/*
 * Bobs the object up and down around its starting local position. Speed is in degrees per second
 * of a sine wave, so the default 200 gives a cycle of 1.8 s with a swing of ±MaxUpAndDown.
 */
using UnityEngine;

namespace Assets.Game.UI.Animations
{
    public class LoseCoinAnimation : MonoBehaviour
    {
        float angle;
        Vector3 _beginPos;
        Transform _tr;
        public float MaxUpAndDown = 2f;
        public float Speed = 200f;
        float toRadians = Mathf.PI / 180f;
	    void Start()
        {
            _tr = gameObject.transform;
            _beginPos = _tr.localPosition;
	    }
	
	    // Update is called once per frame
	    void Update () {
            angle += Speed * Time.deltaTime;
            // Wrapping keeps the angle small so the float does not lose precision over a long
            // session; the sine value is the same either way.
            if (angle > 360)
                angle = angle - 360f;

            Vector3 offset = new Vector3(0, MaxUpAndDown * Mathf.Sin(angle * toRadians));
            _tr.localPosition = _beginPos + offset;
        }
    }
}
