// Stand-in for the engine's application services: Application (folders from environment
// variables with plain defaults), PlayerPrefs (one JSON file under persistentDataPath), Screen,
// SystemInfo and Input (values the host or a test sets), Resources and Random.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>TORDEFEN_PERSISTENT_DATA_PATH, else the user's local application data folder/Tordefen;
        /// created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Setting("TORDEFEN_PERSISTENT_DATA_PATH", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tordefen"));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>TORDEFEN_DATA_PATH, else the Data folder beside the program.</summary>
        public static string dataPath
        {
            get { return Setting("TORDEFEN_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "Data")); }
        }

        /// <summary>TORDEFEN_STREAMING_ASSETS_PATH, else dataPath/StreamingAssets.</summary>
        public static string streamingAssetsPath
        {
            get { return Setting("TORDEFEN_STREAMING_ASSETS_PATH", Path.Combine(dataPath, "StreamingAssets")); }
        }

        /// <summary>TORDEFEN_VERSION, else 1.0.0.</summary>
        public static string version
        {
            get { return Setting("TORDEFEN_VERSION", "1.0.0"); }
        }

        public static bool isMobilePlatform { get; set; }

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        /// <summary>The URLs opened so far; each is also printed.</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();

        /// <summary>Each handler may refuse the quit by returning false.</summary>
        public static event Func<bool> wantsToQuit;

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            FrameLoop.Quit();
        }

        /// <summary>True when a wantsToQuit handler refuses.</summary>
        internal static bool QuitRefused()
        {
            return wantsToQuit != null && wantsToQuit.GetInvocationList().Cast<Func<bool>>().Any(ask => !ask());
        }

        /// <summary>A new run has no quit handlers of the run before.</summary>
        internal static void ForgetQuitHandlers()
        {
            wantsToQuit = null;
        }

        private static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }

    /// <summary>Kept in memory, loaded from persistentDataPath/PlayerPrefs.json on first use (again
    /// when that folder changes) and written back by Save and on quit.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static string _file;

        private static Dictionary<string, object> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_values != null && file == _file) return _values;
                _file = file;
                _values = new Dictionary<string, object>();
                if (!File.Exists(file)) return _values;
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                {
                    _values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : (object)pair.Value.GetString();
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var value) && value is int i ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var value) && value is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            var values = Values;
            File.WriteAllText(_file, JsonSerializer.Serialize(values));
        }

        /// <summary>Forgets the values in memory; the next use loads the file again.</summary>
        internal static void Unload()
        {
            _values = null;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        public static float dpi { get; set; } = 96f;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static bool autorotateToPortrait { get; set; }

        public static bool autorotateToPortraitUpsideDown { get; set; }

        public static bool autorotateToLandscapeLeft { get; set; }

        public static bool autorotateToLandscapeRight { get; set; }

        /// <summary>Seconds before the screen dims, or a SleepTimeout value.</summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;

        public static string deviceModel { get; set; } = File.Exists("/sys/class/dmi/id/product_name") ? File.ReadAllText("/sys/class/dmi/id/product_name").Trim() : Environment.MachineName;
    }

    /// <summary>Keys are pressed and released by the host or a test through SetKey; GetKeyDown and
    /// GetKeyUp hold for the frame in which that happened.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && _held.Add(key)) _down.Add(key);
            if (!pressed && _held.Remove(key)) _up.Add(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _up.Contains(key);
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
        }
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Return = 13,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306
    }

    public static class Resources
    {
        /// <summary>No assets are bundled with the scripts, so every asset is missing: null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            return null;
        }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>From min up to but not including max.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : _random.Next(min, max);
        }
    }
}

// Namespaces the scripts import without calling anything in them.
namespace UnityEngine.SceneManagement
{
    internal static class ImportedNamespace
    {
    }
}

namespace UnityEngine.Networking
{
    internal static class ImportedNamespace
    {
    }
}
