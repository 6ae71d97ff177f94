// Stand-in of the Unity engine: time, input, saved data (PlayerPrefs, written to a file in
// persistentDataPath at once), Application and Screen, Resources, the inspector attributes,
// JsonUtility and the yield instructions. Paths and the system language come from StandIn.Settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static float deltaTimeValue;
        public static float deltaTime => deltaTimeValue;
        public static float time => (float)Engine.time;

        public static float timeScale
        {
            get => Engine.timeScale;
            set => Engine.timeScale = value < 0f ? 0f : value;
        }
    }

    /// <summary>
    /// Only three keys, numbered from 0, unlike Unity's KeyCode, where Space is 32 and A is 97.
    /// </summary>
    public enum KeyCode { Space, A, B }

    public struct Touch
    {
        public Vector2 deltaPosition { get; }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
        public static Vector3 mousePosition => Engine.mousePosition;
        /// <summary>There is no touch screen, so there are no touches.</summary>
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string[]> Values
        {
            get
            {
                if (values != null) return values;
                values = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, string[]>();
                return values;
            }
        }

        internal static void Unload() => values = null;

        /// <summary>
        /// Every Set and DeleteAll calls this, so each change reaches the file at once, whereas
        /// Unity keeps changes in memory until PlayerPrefs.Save or a normal quit.
        /// </summary>
        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }

        static void Set(string key, string type, string value)
        {
            Values[key] = new[] { type, value };
            Save();
        }

        static string Get(string key, string type) =>
            Values.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "string", value ?? "");
        public static int GetInt(string key) => int.TryParse(Get(key, "int"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;
        public static float GetFloat(string key) => float.TryParse(Get(key, "float"), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f;
        public static string GetString(string key) => Get(key, "string") ?? "";

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public enum SystemLanguage { Belarusian = 2, English = 10, Russian = 30, Ukrainian = 39 }

    public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Settings.DataPath);
                return Settings.DataPath;
            }
        }

        public static string streamingAssetsPath => Settings.StreamingAssetsPath;
        public static SystemLanguage systemLanguage => Settings.SystemLanguage;
        /// <summary>
        /// Always Android here, unlike Unity, which reports the platform it actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        /// <summary>No browser here: the address is printed.</summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        /// <summary>
        /// This only sets the flag that Engine.Run checks before each frame, whereas a Unity player
        /// closes.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(string name) => Engine.RequestScene(name);
    }

    public static class Screen
    {
        /// <summary>
        /// These can be set here, whereas Unity's width and height are read-only and follow the
        /// window.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    /// <summary>Prefabs the host registers by the names the scripts load.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) => assets[path] = asset;
        internal static void Clear() => assets.Clear();
        public static Object Load(string path) => assets.TryGetValue(path, out Object o) ? o : null;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            // Reads public fields and settable public properties but not private fields marked
            // SerializeField, unlike Unity's JsonUtility, which reads those fields and ignores
            // properties.
            try { return JsonSerializer.Deserialize<T>(json, options); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool finished;
    }

    /// <summary>
    /// Unlike Unity's, this class is not an IEnumerator; Engine only polls keepWaiting to resume a
    /// routine waiting on it.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal float progressValue;
        internal volatile bool done;

        public bool isDone => done;
        public float progress => progressValue;
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>
    /// The stand-in's settings, read once from the environment; the host and tests may set them.
    /// GAME_DATA_DIR, GAME_STREAMING_ASSETS, STUDIO_SERVER, GAME_SYSTEM_LANGUAGE, GAME_AD_READY, GAME_AD_RESULT.
    /// </summary>
    public static class Settings
    {
        static string Env(string name) => Environment.GetEnvironmentVariable(name) ?? "";

        public static string DataPath = Env("GAME_DATA_DIR") != "" ? Path.GetFullPath(Env("GAME_DATA_DIR")) : Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string StreamingAssetsPath = Env("GAME_STREAMING_ASSETS") != "" ? Path.GetFullPath(Env("GAME_STREAMING_ASSETS")) : Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>Where the studio's web hosts are answered (scheme, host and port); empty means offline.</summary>
        public static string StudioServer = Env("STUDIO_SERVER").TrimEnd('/');

        public static SystemLanguage SystemLanguage = Enum.TryParse(Env("GAME_SYSTEM_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English;

        /// <summary>Whether the ad service has an ad ready (default yes) and how a shown ad ends (default Finished).</summary>
        public static bool AdReady = Env("GAME_AD_READY").ToLowerInvariant() != "no";
        public static Advertisements.ShowResult AdResult = Enum.TryParse(Env("GAME_AD_RESULT"), true, out Advertisements.ShowResult r) ? r : Advertisements.ShowResult.Finished;
    }
}
