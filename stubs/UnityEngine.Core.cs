// Stand-in for the engine (UnityEngine): objects, their hierarchy and components, and the player loop
// that sends the engine's messages to the scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    /// <summary>
    /// Unlike Unity's Object, this class does not overload == and !=, so a destroyed object still
    /// does not compare equal to null here.
    /// </summary>
    public class Object
    {
        private string _name = string.Empty;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        /// <summary>
        /// Deep copy of a hierarchy: public fields of scripts and the state of engine components are
        /// copied, and references into the copied hierarchy point at the copies.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            var component = original as Component;
            var go = component != null ? component.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            // The copy keeps the original's name, where Unity adds "(Clone)" to it.
            var copy = GameObject.CloneTree(go, null, map);
            GameObject.CopyFields(map);
            PlayerLoop.Activate(copy.transform.Walk().Select(t => t.gameObject).ToList(), false);
            return map[original];
        }

        /// <summary>
        /// Removal happens at once here, where Unity waits until the end of the frame. Scripts
        /// never get OnDestroy, and a component removed on its own gets no OnDisable either.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                go.SetActive(false);
                go.transform.SetParent(null);
                foreach (var t in go.transform.Walk().ToList())
                {
                    foreach (var c in t.gameObject.Components.ToList())
                    {
                        t.gameObject.RemoveComponent(c);
                    }
                }
            }
            else if (obj is Component)
            {
                ((Component)obj).gameObject.RemoveComponent((Component)obj);
            }
        }

        /// <summary>
        /// This does nothing here; in Unity it keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _active = true;
        internal bool IsAsset;
        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get
            {
                var parent = transform.parent;
                return _active && !IsAsset && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

        public void SetActive(bool value)
        {
            if (_active == value)
            {
                return;
            }

            var tree = transform.Walk().Select(t => t.gameObject).ToList();
            var before = tree.Where(g => g.activeInHierarchy).ToList();
            _active = value;
            if (value)
            {
                PlayerLoop.Activate(tree.Where(g => g.activeInHierarchy).ToList(), false);
            }
            else
            {
                PlayerLoop.Deactivate(before);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                var rect = new RectTransform();
                transform.MoveTo(rect);
                Components[Components.IndexOf(transform)] = rect;
                transform = rect;
                rect.gameObject = this;
                return rect;
            }

            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (activeInHierarchy)
            {
                PlayerLoop.Activate(new List<GameObject> { this }, false, c);
            }
            return c;
        }

        private void Attach(Component c)
        {
            c.gameObject = this;
            Components.Add(c);
            c.OnAttached();
            if (c is MonoBehaviour)
            {
                PlayerLoop.Behaviours.Add((MonoBehaviour)c);
            }
        }

        internal void RemoveComponent(Component c)
        {
            Components.Remove(c);
            c.OnDestroyed();
            if (c is MonoBehaviour)
            {
                PlayerLoop.Behaviours.Remove((MonoBehaviour)c);
            }
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.Walk().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.Components.OfType<T>()).ToArray();
        }

        /// <summary>
        /// The options are ignored: with RequireReceiver, Unity logs an error when no script has
        /// the method, but here nothing happens.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (var b in Components.OfType<MonoBehaviour>().ToList())
            {
                PlayerLoop.Call(b, methodName, value);
            }
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            foreach (var t in transform.Walk().ToList())
            {
                foreach (var b in t.gameObject.Components.OfType<MonoBehaviour>().ToList())
                {
                    PlayerLoop.Call(b, methodName);
                }
            }
        }

        internal static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, _active = source._active };
            map[source] = copy;
            if (source.transform is RectTransform)
            {
                copy.AddComponent<RectTransform>();
            }
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var c in source.Components)
            {
                if (!(c is Transform))
                {
                    var cc = (Component)Activator.CreateInstance(c.GetType());
                    cc.gameObject = copy;
                    copy.Components.Add(cc);
                    map[c] = cc;
                }
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        /// <summary>
        /// Scripts get their public fields, engine components all their state; then each copy is attached.
        /// </summary>
        internal static void CopyFields(Dictionary<Object, Object> map)
        {
            var stubs = typeof(GameObject).Assembly;
            foreach (var pair in map.ToList())
            {
                if (!(pair.Key is Component) || pair.Key is Transform)
                {
                    continue;
                }
                for (var type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Only public fields of scripts are copied, so a private field marked
                        // [SerializeField] keeps its default in the copy, where Unity would copy
                        // it. A public field that Unity cannot serialize is still copied here, by
                        // reference.
                        if (f.IsDefined(typeof(NonSerializedAttribute)) || (type.Assembly != stubs && !f.IsPublic))
                        {
                            continue;
                        }
                        var value = f.GetValue(pair.Key);
                        var obj = value as Object;
                        if (obj != null && map.ContainsKey(obj))
                        {
                            value = map[obj];
                        }
                        f.SetValue(pair.Value, value);
                    }
                }
                var copy = (Component)pair.Value;
                copy.OnAttached();
                if (copy is MonoBehaviour)
                {
                    PlayerLoop.Behaviours.Add((MonoBehaviour)copy);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            gameObject.BroadcastMessage(methodName, options);
        }

        /// <summary>
        /// Called once the component is attached to its object (AddComponent or Instantiate).
        /// </summary>
        internal virtual void OnAttached()
        {
        }

        internal virtual void OnDestroyed()
        {
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                var mono = this as MonoBehaviour;
                if (mono != null && gameObject.activeInHierarchy && mono.Awoken)
                {
                    PlayerLoop.Call(mono, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool Awoken;
        [NonSerialized] internal bool Started;
        [NonSerialized] internal List<IEnumerator> Coroutines = new List<IEnumerator>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutines.Add(routine);
            PlayerLoop.Step(this, routine);
            return new Coroutine();
        }

        public void StopAllCoroutines()
        {
            Coroutines.Clear();
        }
    }

    public class Coroutine
    {
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    /// <summary>
    /// The engine's frame loop, driven by the host: Awake/OnEnable/Start/FixedUpdate/Update and
    /// coroutines reach the scripts' private methods as the engine sends them.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        private static readonly Dictionary<IEnumerator, float> _waits = new Dictionary<IEnumerator, float>();
        private static bool _loading;
        private static float _fixedTime;

        public static void BeginScene()
        {
            _loading = true;
        }

        /// <summary>
        /// As a scene load: Awake, then OnEnable, for every active behaviour.
        /// </summary>
        public static void EndScene()
        {
            _loading = false;
            Activate(Behaviours.Select(b => b.gameObject).Distinct().Where(g => g.activeInHierarchy).ToList(), true);
        }

        /// <summary>
        /// Marks a hierarchy as an asset (a prefab): it stays out of the scene, and its copies join it.
        /// </summary>
        public static void MakeAsset(GameObject go)
        {
            go.IsAsset = true;
        }

        internal static void Activate(List<GameObject> objects, bool awakeAllFirst, Component only = null)
        {
            if (_loading)
            {
                return;
            }
            var list = objects.SelectMany(g => g.Components.OfType<MonoBehaviour>()).Where(b => only == null || b == only).ToList();
            foreach (var b in list)
            {
                if (!b.Awoken)
                {
                    b.Awoken = true;
                    Call(b, "Awake");
                }
                if (!awakeAllFirst && b.enabled)
                {
                    Call(b, "OnEnable");
                }
            }
            if (awakeAllFirst)
            {
                foreach (var b in list.Where(b => b.enabled))
                {
                    Call(b, "OnEnable");
                }
            }
        }

        internal static void Deactivate(List<GameObject> objects)
        {
            foreach (var b in objects.Where(g => !g.activeInHierarchy).SelectMany(g => g.Components.OfType<MonoBehaviour>()).ToList())
            {
                b.Coroutines.Clear();
                if (b.enabled && b.Awoken)
                {
                    Call(b, "OnDisable");
                }
            }
        }

        public static void RunFrame(float deltaSeconds)
        {
            // The frame step is capped at a fixed 0.1 s, not at Time.maximumDeltaTime as in Unity.
            deltaSeconds = Math.Min(deltaSeconds, 0.1f) * Time.timeScale;
            _fixedTime += deltaSeconds;
            while (_fixedTime >= Time.fixedDeltaTime)
            {
                _fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                // A behaviour that starts this frame gets no FixedUpdate until the next frame,
                // because Start is sent after the fixed steps; Unity sends Start before the first
                // FixedUpdate.
                ForActive(b =>
                {
                    if (b.Started)
                    {
                        Call(b, "FixedUpdate");
                    }
                });
                Physics2D.Simulate(Time.fixedDeltaTime);
            }

            Time.deltaTime = deltaSeconds;
            Time.time += deltaSeconds;
            ForActive(b =>
            {
                if (!b.Started)
                {
                    b.Started = true;
                    Call(b, "Start");
                }
            });
            ForActive(b =>
            {
                if (b.Started)
                {
                    Call(b, "Update");
                }
            });
            // LateUpdate is never sent here, unlike Unity, which calls it after every Update.
            foreach (var b in Behaviours.Where(b => b.gameObject.activeInHierarchy).ToList())
            {
                foreach (var routine in b.Coroutines.ToList())
                {
                    float until;
                    if (!_waits.TryGetValue(routine, out until) || Time.time >= until)
                    {
                        Step(b, routine);
                    }
                }
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Application messages such as OnApplicationPause(bool) and OnApplicationQuit.
        /// </summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (var b in Behaviours.Where(b => b.gameObject.activeInHierarchy).ToList())
            {
                Call(b, message, args);
            }
        }

        private static void ForActive(Action<MonoBehaviour> action)
        {
            foreach (var b in Behaviours.ToList())
            {
                if (b.enabled && b.gameObject.activeInHierarchy && Behaviours.Contains(b))
                {
                    action(b);
                }
            }
        }

        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            _waits.Remove(routine);
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                owner.Coroutines.Remove(routine);
                return;
            }
            // Only WaitForSeconds delays a coroutine here. Any other yielded value, including a
            // nested IEnumerator or Coroutine, resumes it next frame, where Unity would wait for
            // that nested routine to finish.
            var wait = routine.Current as WaitForSeconds;
            _waits[routine] = wait == null ? Time.time : Time.time + wait.Seconds;
        }

        internal static void Call(MonoBehaviour target, string message, params object[] args)
        {
            var type = target.GetType();
            string key = type.FullName + "." + message + "/" + args.Length;
            MethodInfo method;
            if (!_methods.TryGetValue(key, out method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                _methods[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
