// Stand-in for the Unity engine (part: Time, Input, Screen, Application, Debug).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class Time
    {
        internal static float s_deltaTime;
        internal static float s_time;

        public static float deltaTime { get { return s_deltaTime; } }
        public static float time { get { return s_time; } }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public class Input
    {
        private static HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        internal static Vector3 s_mousePosition;

        public static Vector3 mousePosition { get { return s_mousePosition; } }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return s_down.Contains(KeyCode.Mouse0 + button); }

        /// <summary>The key is down during the next frame only.</summary>
        internal static void Press(KeyCode key) { s_pending.Add(key); }

        internal static void BeginFrame()
        {
            HashSet<KeyCode> t = s_down;
            s_down = s_pending;
            s_pending = t;
            s_pending.Clear();
        }

        internal static void EndFrame() { s_down.Clear(); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() { return width + " x " + height; }
    }

    public sealed class Screen
    {
        /// <summary>
        /// The stub starts at a fixed 1080 by 1920 portrait size, where Unity reports the real
        /// screen or window size.
        /// </summary>
        private static int s_width = 1080;
        private static int s_height = 1920;

        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
        /// <summary>
        /// This stub always returns one fixed 1080 by 1920 entry, where Unity lists the modes the
        /// display supports.
        /// </summary>
        public static Resolution[] resolutions { get { return new[] { new Resolution { width = 1080, height = 1920 } }; } }

        /// <summary>
        /// The fullscreen argument is ignored here and only the stored size changes, where Unity
        /// also switches the fullscreen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_width = width;
            s_height = height;
        }
    }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Russian = 30, Spanish = 34,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42,
    }

    public class Application
    {
        internal static bool s_quitRequested;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.SaveFolder);
                return EngineHost.SaveFolder;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // In this stub, only a locale from LC_ALL, or from LANG when LC_ALL is empty, that
                // starts with zh gives ChineseSimplified, and everything else gives English; Unity
                // asks the operating system and can return any of its languages.
                string lang = Environment.GetEnvironmentVariable("LC_ALL");
                if (string.IsNullOrEmpty(lang)) lang = Environment.GetEnvironmentVariable("LANG");
                return lang != null && lang.StartsWith("zh", StringComparison.OrdinalIgnoreCase) ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
            }
        }

        /// <summary>The frame in progress finishes, then the player loop shuts down.</summary>
        public static void Quit() { s_quitRequested = true; }

        /// <summary>
        /// The stub only prints the address, where Unity opens it with the system's default
        /// handler.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public class Debug
    {
        public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Console.WriteLine("WARNING: " + (message == null ? "Null" : message.ToString())); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + (message == null ? "Null" : message.ToString())); }
        public static void LogException(Exception exception) { Console.WriteLine("ERROR: " + exception); }
    }
}
