/*
 * Runs the game headless in real time. It first builds the scene once between
 * PlayerLoop.BeginScene and EndScene. It then reads one command per line from standard input and
 * turns each into simulated input, a UI call or a wait, advancing the player loop after each.
 * Clock and _last are shared by every frame, so each frame's delta is the real time since the
 * previous frame. Input stops at end of input or once a quit has been requested.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Plays the engine's part: builds the scene, runs the player loop in real time and reads typed
    /// commands from standard input (see README.md). Options: --prefs FILE, --test level|auto.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The one clock for all frame timing; it starts with the class, so it also counts the time
        /// spent building the scene.
        /// </summary>
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static double _last;

        public static void Main(string[] args)
        {
            // Each flag expects its value in the next argument. Without --prefs the prefs go to
            // prefs.txt, and without --test no developer frame is shown.
            int prefs = Array.IndexOf(args, "--prefs");
            int test = Array.IndexOf(args, "--test");
            ObscuredPrefs.FilePath = prefs >= 0 ? args[prefs + 1] : "prefs.txt";
            PlayerLoop.BeginScene();
            Scene.Build(test >= 0 ? args[test + 1] : null);
            PlayerLoop.EndScene();
            // Reset here so the first frame's delta leaves out the time spent building the scene.
            _last = Clock.Elapsed.TotalSeconds;
            Frame();

            string line;
            while (!Application.IsQuitRequested && (line = Console.ReadLine()) != null)
            {
                // Runs of spaces collapse, so "click  PlayButton" still gives two words. A blank
                // line gives no words and is skipped.
                string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (w.Length > 0)
                    {
                        Command(w);
                    }
                }
                catch (Exception e)
                {
                    // A bad line, such as one with a missing argument or an unparsable number, is
                    // reported, and the loop goes on to the next line.
                    Console.WriteLine("error: " + line + ": " + e.Message);
                }
            }
            // If input simply ends without a quit request, OnApplicationQuit is never sent.
            if (Application.IsQuitRequested)
            {
                PlayerLoop.SendToAll("OnApplicationQuit");
            }
        }

        private static void Command(string[] w)
        {
            switch (w[0])
            {
                case "wait":
                    // A deadline in milliseconds. For "wait 100", a frame runs about every 15 ms
                    // plus the frame's own time, so roughly six frames. The wait stops early if a
                    // quit is requested.
                    double end = Clock.Elapsed.TotalMilliseconds + int.Parse(w[1]);
                    while (Clock.Elapsed.TotalMilliseconds < end && !Application.IsQuitRequested)
                    {
                        Thread.Sleep(15);
                        Frame();
                    }
                    break;
                case "click":
                    var button = Scene.Find<Button>(w[1]);
                    if (button == null)
                    {
                        Console.WriteLine("no button " + w[1]);
                    }
                    else
                    {
                        // A press and release over the button: the scripts see the release too.
                        Input.SetMouseButton(0, true);
                        Frame();
                        button.onClick.Invoke();
                        Input.SetMouseButton(0, false);
                    }
                    // Runs in both branches, so even an unknown button name advances one frame.
                    Frame();
                    break;
                case "slide":
                    var slider = Scene.Find<Slider>(w[1]);
                    if (slider == null)
                    {
                        Console.WriteLine("no slider " + w[1]);
                    }
                    else
                    {
                        slider.value = Number(w[2]);
                    }
                    Frame();
                    break;
                case "touch":
                case "release":
                    // Touch holds button 0 down at the given position and release lets it go, each
                    // followed by one frame. A drag is therefore a touch followed by more touches
                    // at new positions.
                    Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
                    Input.SetMouseButton(0, w[0] == "touch");
                    Frame();
                    break;
                case "rclick":
                    Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
                    // The right button is seen pressed on one frame and released on the next.
                    Input.SetMouseButton(1, true);
                    Frame();
                    Input.SetMouseButton(1, false);
                    Frame();
                    break;
                case "key":
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
                    Input.SetKey(key, true);
                    Frame();
                    // "key Space 300" holds the key through about 300 ms of frames, reusing the
                    // wait command. Without a third word the key is held for a single frame.
                    if (w.Length > 2)
                    {
                        Command(new[] { "wait", w[2] });
                    }
                    // No frame follows the release, so scripts see the key up on whatever frame
                    // the next command runs.
                    Input.SetKey(key, false);
                    break;
                case "pause":
                case "resume":
                    // Sends true for pause and false for resume.
                    PlayerLoop.SendToAll("OnApplicationPause", w[0] == "pause");
                    Frame();
                    break;
                case "quit":
                    // Only sets the quit request; the read loop sees it before it reads the next
                    // line.
                    Application.Quit();
                    break;
                case "show":
                    Scene.Print();
                    break;
                default:
                    Console.WriteLine("unknown command " + w[0]);
                    break;
            }
        }

        private static float Number(string s)
        {
            // Uses the invariant culture so "0.5" parses the same under any system locale.
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One frame of the player loop, over the real time since the last one.
        /// </summary>
        private static void Frame()
        {
            double now = Clock.Elapsed.TotalSeconds;
            // The delta is in seconds; for example, 0.016 after a 16 ms gap.
            PlayerLoop.RunFrame((float)(now - _last));
            _last = now;
        }
    }
}
