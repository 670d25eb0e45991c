// Stand-in for the Unity engine (UnityEngine): plain replacement, renders nothing; Input (scripted by the host), Screen, Application, SystemInfo, Debug and the SerializeField attribute.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        RightControl = 305, LeftControl = 306,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly bool[] mouse = new bool[3], mousePrev = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static Touch[] touchList = new Touch[0];
        static bool touchSupport;

        public static Vector3 mousePosition { get; private set; }
        public static bool touchSupported => touchSupport;
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButton(int button) => mouse[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        // ---- host API ----
        public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
        public static void SetMouseButton(int button, bool down) => mouse[button] = down;
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetTouches(params Touch[] touches) => touchList = (Touch[])(touches ?? new Touch[0]).Clone();
        public static void SetTouchSupported(bool supported) => touchSupport = supported;

        // Down/Up hold for the one frame after the state changed.
        internal static void FrameUpdate()
        {
            for (int i = 0; i < 3; i++) { mouseDown[i] = mouse[i] && !mousePrev[i]; mouseUp[i] = !mouse[i] && mousePrev[i]; mousePrev[i] = mouse[i]; }
        }
        internal static void Reset()
        {
            keys.Clear();
            for (int i = 0; i < 3; i++) mouse[i] = mousePrev[i] = mouseDown[i] = mouseUp[i] = false;
            touchList = new Touch[0]; touchSupport = false; mousePosition = Vector3.zero;
        }
    }

    public enum ScreenOrientation { Portrait = 1 }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1080 by 1920 portrait screen at 160 dpi until the host calls
        /// SetResolution. Unity reports the real display.
        /// </summary>
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi { get; private set; } = 160f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = -2;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
        internal static void Reset() { width = 1080; height = 1920; dpi = 160f; orientation = ScreenOrientation.Portrait; sleepTimeout = -2; }
    }

    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }
    public enum StackTraceLogType { None = 0 }

    public static class Application
    {
        static string dataDir;
        public static bool isEditor => false;
        public static bool runInBackground { get; set; }
        public static string persistentDataPath
        {
            // The data folder is "persistent" under the current working directory and is created
            // on each read. Unity uses a platform-specific per-application folder.
            get { dataDir ??= Path.Combine(Directory.GetCurrentDirectory(), "persistent"); Directory.CreateDirectory(dataDir); return dataDir; }
        }
        // Messages are printed without stack traces anyway, so the setting changes nothing.
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }
        // ---- host API ----
        public static void SetPersistentDataPath(string path) => dataDir = path;
    }

    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier
        {
            get
            {
                using var sha = SHA1.Create();
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }
    }

    public static class Debug
    {
        /// <summary>Host hook: every message with its kind.</summary>
        public static event Action<LogType, string> Logged;
        /// <summary>Host switch: write messages to Console.Out (default true).</summary>
        public static bool Echo { get; set; } = true;

        static string Text(object m) => m == null ? "Null" : m is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : m.ToString();
        static void Write(LogType type, string text)
        {
            if (Echo) Console.Out.WriteLine((type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : "Error: ") + text);
            Logged?.Invoke(type, text);
        }

        public static void Log(object message) => Write(LogType.Log, Text(message));
        public static void LogError(object message) => Write(LogType.Error, Text(message));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(CultureInfo.InvariantCulture, format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message + "\n" + exception.StackTrace);
        /// <summary>
        /// The context object is ignored. Unity uses it to point at the object in the editor.
        /// </summary>
        public static void LogException(Exception exception, Object context) => LogException(exception);
        /// <summary>
        /// This is an empty body, where Unity pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    // Only the namespace is imported by the app; nothing of it is called.
    public static class SceneManager { }
}

namespace UnityEngine.UI
{
    // Only the namespace is imported by the app; no UI type is used.
    public abstract class Graphic : MonoBehaviour { }
}
