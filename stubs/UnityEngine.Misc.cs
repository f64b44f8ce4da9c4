// Stand-in for the engine (UnityEngine): time, input, screen, cameras, logging, resources, audio,
// particles, renderers and animations. Nothing is drawn or heard: sounds, particles and animations
// "play" for their length in silence.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        /// <summary>
        /// deltaTime and time are plain fields here that change only when the host writes them,
        /// unlike Unity, where they are read-only and advance every frame.
        /// </summary>
        public static float deltaTime;
        public static float time;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    /// <summary>
    /// Input as the host sets it; presses and releases are seen for one frame.
    /// </summary>
    public static class Input
    {
        private static readonly bool[] _buttons = new bool[3];
        private static readonly bool[] _prevButtons = new bool[3];
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _prevKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }

        public static bool GetMouseButton(int button) { return _buttons[button]; }
        public static bool GetMouseButtonUp(int button) { return !_buttons[button] && _prevButtons[button]; }
        public static bool GetKey(KeyCode key) { return _keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key) && !_prevKeys.Contains(key); }

        public static void SetMouseButton(int button, bool down)
        {
            _buttons[button] = down;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                _keys.Add(key);
            }
            else
            {
                _keys.Remove(key);
            }
        }

        internal static void EndFrame()
        {
            Array.Copy(_buttons, _prevButtons, _buttons.Length);
            _prevKeys.Clear();
            _prevKeys.UnionWith(_keys);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 480 by 854 here, unlike Unity, where Screen.width and height report the real
        /// window and cannot be assigned.
        /// </summary>
        public static int width = 480;
        public static int height = 854;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    /// <summary>
    /// A plain orthographic mapping between the world and the screen, centred on the camera.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main { get; set; }
        public float orthographicSize = 5;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// This stub ignores the camera's rotation and always maps orthographically, unlike Unity,
        /// which uses the camera's full projection; a point at the camera's position lands at (240,
        /// 427).
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            return new Vector3(
                (world.x - p.x) / (orthographicSize * aspect) * Screen.width / 2 + Screen.width / 2f,
                (world.y - p.y) / orthographicSize * Screen.height / 2 + Screen.height / 2f,
                world.z - p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 p = transform.position;
            return new Vector3(
                p.x + (screen.x - Screen.width / 2f) / (Screen.width / 2f) * orthographicSize * aspect,
                p.y + (screen.y - Screen.height / 2f) / (Screen.height / 2f) * orthographicSize,
                p.z + screen.z);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("log: " + message);
        }

        /// <summary>
        /// Errors go out through Log with the same "log: " prefix, unlike Unity, which marks them
        /// as errors in its console.
        /// </summary>
        public static void LogError(object message)
        {
            Log(message);
        }

        public static void LogException(Exception e)
        {
            Log(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
        }
    }

    public enum SystemLanguage
    {
        Arabic,
        English,
        French,
        German,
        Indonesian,
        Italian,
        Japanese,
        Korean,
        Polish,
        Portuguese,
        Russian,
        Spanish,
        Thai,
        Turkish,
        Unknown
    }

    public static class Application
    {
        public static bool IsQuitRequested;
        public static SystemLanguage systemLanguage = SystemLanguage.English;

        /// <summary>
        /// Only sets a flag for the host to read, unlike a Unity player, where Quit ends the
        /// application.
        /// </summary>
        public static void Quit()
        {
            IsQuitRequested = true;
        }

        /// <summary>
        /// There is no browser here, so the address is logged.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }
    }

    /// <summary>
    /// Loads files from the Resources folder beside the program; a path names a file without its extension.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            return file == null ? null : Create<T>(file);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            return Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(Create<T>).ToArray() : new T[0];
        }

        private static T Create<T>(string file) where T : Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T));
            asset.name = Path.GetFileNameWithoutExtension(file);
            var text = asset as TextAsset;
            if (text != null)
            {
                text.bytes = File.ReadAllBytes(file);
            }
            var clip = asset as AudioClip;
            if (clip != null)
            {
                clip.length = AudioClip.WavLength(File.ReadAllBytes(file));
            }
            return asset;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes;
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class AudioClip : Object
    {
        public float length;

        /// <summary>
        /// Seconds of sound in a WAV file: the data chunk's size over the header's bytes per second.
        /// </summary>
        internal static float WavLength(byte[] wav)
        {
            if (wav.Length < 44)
            {
                return 0;
            }
            int byteRate = BitConverter.ToInt32(wav, 28);
            for (int i = 12; i + 8 <= wav.Length; i += 8 + BitConverter.ToInt32(wav, i + 4))
            {
                if (Encoding.ASCII.GetString(wav, i, 4) == "data")
                {
                    return byteRate > 0 ? (float)BitConverter.ToInt32(wav, i + 4) / byteRate : 0;
                }
            }
            return 0;
        }
    }

    public class AudioSource : Behaviour
    {
        private float _end = -1;
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public bool isPlaying
        {
            get { return _end >= 0 && (loop || Time.realtimeSinceStartup < _end); }
        }

        public void Play()
        {
            _end = Time.realtimeSinceStartup + (clip == null ? 0 : clip.length);
        }

        public void Stop()
        {
            _end = -1;
        }
    }

    public class ParticleSystem : Component
    {
        private float _end = -1;
        public float duration = 1;
        public Color startColor;

        public bool isPlaying { get { return Time.realtimeSinceStartup < _end; } }

        /// <summary>
        /// withChildren is ignored and only this system's timer starts, unlike Unity, which also
        /// plays child systems when it is true.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            _end = Time.realtimeSinceStartup + duration;
        }

        public void Stop()
        {
            _end = -1;
        }
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();

        public void SetFloat(int id, float value)
        {
            _floats[id] = value;
        }
    }

    public static class Shader
    {
        private static readonly List<string> _names = new List<string>();

        public static int PropertyToID(string name)
        {
            if (!_names.Contains(name))
            {
                _names.Add(name);
            }
            return _names.IndexOf(name);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public readonly Vector3[] Positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            Positions[index] = position;
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1;
    }

    public class Animation : Behaviour
    {
        private readonly Dictionary<string, float> _clips = new Dictionary<string, float>();
        private string _playing;
        private float _end;

        public void AddClip(AnimationClip clip, string newName)
        {
            _clips[newName] = clip.length;
        }

        public bool Play(string animation)
        {
            if (!_clips.ContainsKey(animation))
            {
                return false;
            }
            _playing = animation;
            _end = Time.realtimeSinceStartup + _clips[animation];
            return true;
        }

        public bool IsPlaying(string name)
        {
            return _playing == name && Time.realtimeSinceStartup < _end;
        }
    }

    /// <summary>
    /// Java classes exist only on Android; here they throw, as the scripts expect off Android.
    /// </summary>
    public class AndroidJavaObject
    {
        public AndroidJavaObject()
        {
            throw new NotSupportedException("no Java off Android");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw new NotSupportedException("no Java off Android");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw new NotSupportedException("no Java off Android");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
