// Stand-in for what the game engine reads from the device and the player: Time, Input, Screen,
// Application, QualitySettings, Debug. Setters marked "device" are the stand-in's own, for the
// host and the tests to play the device's part.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }

    public enum KeyCode { None, Escape, Space, Return }

    public static class Input
    {
        static readonly bool[] held = new bool[3];
        static readonly HashSet<int> down = new HashSet<int>(), up = new HashSet<int>();
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(button); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>Device: where the pointer is, in screen pixels from the bottom left.</summary>
        public static void SetMousePosition(Vector2 position) { mousePosition = position; }

        /// <summary>Device: presses or releases a mouse button (0 is the finger); Down/Up last one frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (held[button] == pressed)
                return;
            held[button] = pressed;
            (pressed ? down : up).Add(button);
        }

        /// <summary>Device: a scroll (or pinch) this frame.</summary>
        public static void SetScroll(Vector2 delta) { mouseScrollDelta = delta; }

        /// <summary>Device: presses (and holds until released) a key; Down lasts one frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && keysHeld.Add(key))
                keysDown.Add(key);
            else if (!pressed)
                keysHeld.Remove(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            keysDown.Clear();
            mouseScrollDelta = Vector2.zero;
        }

        internal static void Release()
        {
            Array.Clear(held);
            keysHeld.Clear();
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        static Resolution device = new Resolution { width = 1080, height = 1920 };

        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static Resolution currentResolution { get { return device; } }

        /// <summary>
        /// The fullscreen argument is ignored in this stub.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>Device: the display's size in pixels.</summary>
        public static void SetDevice(int width, int height)
        {
            device = new Resolution { width = width, height = height };
            SetResolution(width, height, true);
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>
        /// The value is only stored; Engine.Run paces frames by its fps argument, not by this
        /// value.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The language of the process culture, as the device reports its own.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (culture.TwoLetterISOLanguageName == "zh")
                    return culture.Name.Contains("TW") || culture.Name.Contains("HK") || culture.Name.Contains("Hant")
                        ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                CultureInfo neutral = culture.IsNeutralCulture || culture.Parent == CultureInfo.InvariantCulture ? culture : culture.Parent;
                return Enum.TryParse(neutral.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        /// <summary>The folder the app may keep files in; settable as the device's own.</summary>
        public static string persistentDataPath
        {
            get
            {
                // Unity builds this path from the company and product names and has no setter;
                // here it is one fixed folder unless set, and the folder is created on every read.
                if (dataPath == null)
                    dataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "IdleRacingTeam");
                System.IO.Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static float shadowDistance { get; set; } = 150;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }
}
