// Stand-in for the engine's UI module (UnityEngine.UI and UnityEngine.Events): images, texts, buttons,
// sliders and input fields that hold their state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listeners wired in the scene (persistent) stay through RemoveAllListeners; those added by
    /// scripts do not.
    /// </summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> _persistent = new List<UnityAction>();
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddPersistentListener(UnityAction call) { _persistent.Add(call); }
        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }

        public void Invoke()
        {
            foreach (var call in new List<UnityAction>(_persistent)) call();
            foreach (var call in new List<UnityAction>(_listeners)) call();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _persistent = new List<UnityAction<T0>>();
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddPersistentListener(UnityAction<T0> call) { _persistent.Add(call); }
        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }

        public void Invoke(T0 arg)
        {
            foreach (var call in new List<UnityAction<T0>>(_persistent)) call(arg);
            foreach (var call in new List<UnityAction<T0>>(_listeners)) call(arg);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : MonoBehaviour
    {
        private float _value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get { return _value; }
            set
            {
                // The range is fixed at 0 to 1 here, unlike Unity, which clamps to the slider's
                // minValue and maxValue.
                value = Mathf.Clamp(value, 0, 1);
                if (_value != value)
                {
                    _value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class InputField : MonoBehaviour
    {
        public string text = string.Empty;
    }
}
