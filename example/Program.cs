/*
 * Main reads paired options, loads PlayerPrefs from a file, calls World.Setup with the join and
 * promo values, plays MainMenu and runs one frame before any input is read. A background thread
 * queues standard-input lines while the main thread either runs one queued command or, when none
 * is waiting, runs one frame, so the game keeps moving in real time between commands. Commands
 * turns each line into simulated clicks, keys, mouse motion, scrolling, drags, waits or a text
 * dump of the screen, and advances frames only through the RealTime callback Main hands it. The
 * loop runs until Host.QuitRequested is set, and end of input issues a quit command.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.Code.GameLogic.UI;
using UnityEngine;

namespace FeedAndGrow
{
    // The host: does Unity's part. Builds the assets and scenes, loads MainMenu, runs frames in real time,
    // takes typed commands from standard input and prints the log.
    public static class Program
    {
        public static int Main(string[] args)
        {
            string join = null, promo = null, prefs = "FeedAndGrow.prefs";
            // Options come in name-value pairs, and a trailing name without a value is ignored
            // because i + 1 must be in range: "--join" alone does nothing, while "--join a --x b"
            // prints the usage at "--x" and exits with 2.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--join") join = args[i + 1];
                else if (args[i] == "--promo") promo = args[i + 1];
                else if (args[i] == "--prefs") prefs = args[i + 1];
                else
                {
                    Console.Error.WriteLine("usage: FeedAndGrow.exe [--join ADDRESS] [--promo URL] [--prefs FILE]");
                    return 2;
                }
            }
            // Setting PrefsFile loads the file through PlayerPrefs.Load, and the path is resolved
            // once against the current directory.
            Host.PrefsFile = Path.GetFullPath(prefs);
            World.Setup(join, promo);
            Host.Play("MainMenu");
            // Starting lastFrame here keeps the setup time out of the first frame's delta, so that
            // delta covers only the 10 ms sleep and the frame itself.
            lastFrame = clock.Elapsed.TotalSeconds;
            // Even a zero duration runs one frame, so scripts of MainMenu have started and updated
            // before the first command.
            RealTime(0f);

            var lines = new BlockingCollection<string>();
            // A background thread does not keep the process alive, so a ReadLine still blocked on
            // the console cannot hold the program open after Main returns.
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                // Marking the queue complete lets the main loop see IsCompleted once every queued
                // line has been taken, and it then sends quit.
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var commands = new Commands(RealTime);
            while (!Host.QuitRequested)
            {
                string line;
                // A timeout of 0 never blocks, so the idle branch keeps frames running, and the 10
                // ms sleep inside RealTime keeps the loop from spinning.
                if (lines.TryTake(out line, 0))
                {
                    // A bad number, an unknown key name or a missing word throws, gets reported,
                    // and the loop goes on.
                    try { commands.Run(line); }
                    catch (Exception e) { Console.WriteLine("bad command: " + line + " (" + e.Message + ")"); }
                }
                else if (lines.IsCompleted) commands.Run("quit");
                else RealTime(0f);
            }
            return 0;
        }

        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        // runs frames for the given seconds of real time (at least one frame)
        static void RealTime(float seconds)
        {
            // A do-while loop, so zero or negative seconds still give one frame; "wait 0.5" runs
            // up to about 50 frames, each fed the real time since the previous one.
            var end = clock.Elapsed.TotalSeconds + seconds;
            do
            {
                Thread.Sleep(10);
                var now = clock.Elapsed.TotalSeconds;
                Host.Frame((float)(now - lastFrame));
                lastFrame = now;
            } while (clock.Elapsed.TotalSeconds < end && !Host.QuitRequested);
        }
    }

    // the typed commands, one a line: click, key, mouse, scroll, drag, wait, screen, quit
    public class Commands
    {
        /// <summary>
        /// Runs frames for a number of seconds; Main passes RealTime.
        /// </summary>
        readonly Action<float> advance;

        public Commands(Action<float> advance) { this.advance = advance; }

        static float Seconds(string[] words, int index, float otherwise)
        {
            // Invariant culture makes "0.5" parse the same under any locale; a missing word gives
            // the default, and text that is not a number throws to Main's handler.
            return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : otherwise;
        }

        public void Run(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            Console.WriteLine("> " + line);
            switch (words[0])
            {
                case "click":
                    advance(0f); // as in a frame: what was made last frame has started
                    // Substring(5) drops the leading "click" but keeps inner spaces, so "click
                    // Play Game " looks for "Play Game".
                    var target = line.Trim().Substring(5).Trim();
                    var item = target.Length > 0 ? Find<tk2dUIItem>(target) : null;
                    if (item == null) Console.WriteLine("nothing to click: " + target);
                    else item.SimulateClick();
                    // One more frame lets the changes made by the click handlers take effect
                    // before the next command.
                    advance(0f);
                    break;
                case "key":
                    // Names joined by '+' are pressed together and match case-insensitively, so
                    // "key LeftShift+W 2" holds both keys for two seconds, then releases them and
                    // runs one frame so the release is seen.
                    var keys = words[1].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToList();
                    keys.ForEach(k => Host.Key(k, true));
                    advance(Seconds(words, 2, 0f));
                    keys.ForEach(k => Host.Key(k, false));
                    advance(0f);
                    break;
                case "mouse":
                    // "mouse dx dy seconds" holds these axis values for the duration and then
                    // zeroes them.
                    Host.Mouse(Seconds(words, 1, 0f), Seconds(words, 2, 0f));
                    advance(Seconds(words, 3, 0f));
                    Host.Mouse(0f, 0f);
                    break;
                case "scroll":
                    Host.Scroll(Seconds(words, 1, 0f));
                    advance(0f);
                    break;
                case "drag":
                    // The x of the found Transform's local position is set directly, and y and z
                    // are kept.
                    var knob = Find<Transform>(words[1]);
                    if (knob == null) Console.WriteLine("nothing to drag: " + words[1]);
                    else knob.localPosition = new Vector3(Seconds(words, 2, 0f), knob.localPosition.y, knob.localPosition.z);
                    advance(0f);
                    break;
                case "wait":
                    advance(Seconds(words, 1, 0f));
                    break;
                case "screen":
                    Screen();
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }

        // the active object whose path ends with the text, or whose text mesh reads it
        public static T Find<T>(string text) where T : Component
        {
            // Objects are checked in creation order and the first match wins, so duplicates after
            // it are unreachable. "Buttons/Play" matches "Menu/Buttons/Play" but not
            // "Menu/MyButtons/Play", and a text match needs the tk2dTextMesh on the same object as
            // T.
            foreach (var go in Host.Objects.Where(o => o.activeInHierarchy))
            {
                var c = go.GetComponent<T>();
                if (c == null) continue;
                var mesh = go.GetComponent<tk2dTextMesh>();
                var path = Host.PathOf(go.transform);
                if (path == text || path.EndsWith("/" + text) || (mesh != null && mesh.text == text)) return c;
            }
            return null;
        }

        // the text stand-in of the renderer
        public static void Screen()
        {
            foreach (var go in Host.Objects.Where(o => o.activeInHierarchy))
            {
                var mesh = go.GetComponent<tk2dTextMesh>();
                // Line breaks inside a text are shown as " | " so each text mesh stays on one
                // output line.
                if (mesh != null && mesh.text.Length > 0) Console.WriteLine("text " + Host.PathOf(go.transform) + ": " + mesh.text.Replace("\n", " | "));
            }
            foreach (var bar in new Component[] { MyHealth.Instance, MyEnergy.Instance, MyExperience.Instance })
            {
                if (bar != null && bar.gameObject.activeInHierarchy)
                {
                    // A bar's value is the x dimension of the first tiled sprite under it, printed
                    // as a whole number.
                    Console.WriteLine("bar " + bar.name + ": " + bar.GetComponentInChildren<tk2dTiledSprite>().dimensions.x.ToString("F0", CultureInfo.InvariantCulture));
                }
            }
            var camera = Camera.main;
            if (camera == null)
            {
                Console.WriteLine("no camera");
                return;
            }
            // Renderers and particle systems outside the UI layer are folded into their
            // Rigidbody's object so a body made of several meshes is listed once; only visible
            // ones are kept, and the nearest 20 are printed first.
            var seen = Host.Objects
                .Where(o => o.activeInHierarchy && o.layer != World.UILayer && (o.GetComponent<Renderer>() != null || o.GetComponent<ParticleSystem>() != null))
                .Select(o => { var body = o.GetComponentInParent<Rigidbody>(); return body != null ? body.gameObject : o; })
                .Distinct()
                .Where(o => Visible(camera, o.transform.position))
                .OrderBy(o => Vector3.Distance(o.transform.position, camera.transform.position))
                .Take(20);
            foreach (var o in seen) Console.WriteLine("sees " + o.name + " at " + o.transform.position);
        }

        static bool Visible(Camera camera, Vector3 position)
        {
            var p = camera.WorldToScreenPoint(position);
            // z > 0 keeps points in front of the camera, and x and y must fall within the screen
            // in pixels, edges included.
            return p.z > 0f && p.x >= 0f && p.x <= UnityEngine.Screen.width && p.y >= 0f && p.y <= UnityEngine.Screen.height;
        }
    }
}
