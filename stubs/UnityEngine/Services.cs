// Stand-in for Unity's static services: Time, Input, Application, Resources, PlayerPrefs (kept in a file),
// Debug (to the console), Screen, Cursor and WWW (a real HTTP GET off the main thread).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Static services the rest of the program reads: a frame and fixed-step clock, a set of held
    /// keys whose per-frame down and up sets EndFrame clears, scene-load requests, asset lookup by
    /// path, preferences kept in a tab-separated file, console logging and an HTTP fetch on a pool
    /// thread.
    /// </summary>
    public static class Time
    {
        internal static bool inFixedStep;
        internal static float frameDeltaTime;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; } }
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333333f;
        public static float timeScale = 1f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            inFixedStep = false;
            frameDeltaTime = time = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static float axisX, axisY, scroll;

        internal static void Set(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            scroll = 0f;
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            axisX = axisY = 0f;
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static Vector2 mouseScrollDelta { get { return new Vector2(0f, scroll); } }

        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X") return axisX;
            if (axisName == "Mouse Y") return axisY;
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }
        public static string loadedLevelName { get; internal set; }

        public static void LoadLevel(string name)
        {
            Engine.pendingLoad = new AsyncOperation { scene = name, progress = 0.9f };
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Engine.pendingLoad = new AsyncOperation { scene = name };
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            Host.QuitRequested = true;
        }

        /// <summary>
        /// Only prints the URL, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
    }

    public static class Resources
    {
        static IEnumerable<Object> At(string path) { return Engine.assets.Where(a => a.Key == path).Select(a => a.Value); }

        public static Object Load(string path) { return At(path).FirstOrDefault(); }

        public static T Load<T>(string path) where T : Object { return At(path).Select(As<T>).FirstOrDefault(a => a != null); }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Engine.assets.Where(a => a.Key.StartsWith(path + "/")).Select(a => As<T>(a.Value)).Where(a => a != null).ToArray();
        }

        static T As<T>(Object asset) where T : Object
        {
            var go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent(typeof(T)) as T;
            return asset as T;
        }
    }

    /// <summary>
    /// Values live in a tab-separated text file written on Save, not in Unity's per-platform store.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static string file;
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        internal static void Load(string path)
        {
            file = path;
            values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
        }

        public static void Save()
        {
            if (file != null) File.WriteAllLines(file, values.Select(v => v.Key + "\t" + v.Value).ToArray());
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string v;
            return values.TryGetValue(key, out v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }
        public static int GetInt(string key, int defaultValue)
        {
            string v;
            return values.TryGetValue(key, out v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }
        public static void SetFloat(string key, float value) { values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetInt(string key, int value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[Log] " + message); }
        public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("[Exception] " + exception); }
        /// <summary>
        /// Draws nothing, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    /// <summary>
    /// Fixed, writable sizes, unlike Unity, where width and height report the actual window.
    /// </summary>
    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public enum CursorLockMode { None, Locked, Confined }

    /// <summary>
    /// Setting these changes nothing here, unlike Unity, which locks or hides the system cursor.
    /// </summary>
    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public sealed class WWW
    {
        volatile bool _done;
        byte[] _bytes;
        string _error;

        public WWW(string url)
        {
            this.url = url;
            ThreadPool.QueueUserWorkItem(_ => Get());
        }

        void Get()
        {
            try
            {
                using (var client = new WebClient()) _bytes = client.DownloadData(url);
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
            _done = true;
        }

        public string url { get; private set; }
        public bool isDone { get { return _done; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done && _bytes != null ? _bytes : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return new Texture2D(2, 2) { bytes = bytes }; } }
    }
}
