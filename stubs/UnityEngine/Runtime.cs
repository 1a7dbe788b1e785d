// Stand-in for the engine's Time, Debug, Application, PlayerPrefs, Resources, Screen and SystemInfo.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static float s_Time, s_Delta;
        internal static void BeginFrame()
        {
            float now = (float)s_Clock.Elapsed.TotalSeconds;
            // deltaTime is capped at 0.1 s, but time follows the real clock, so after a long frame
            // the sum of the deltas falls behind time, while in Unity time advances by the capped
            // delta, which is bounded by Time.maximumDeltaTime.
            s_Delta = Mathf.Min(now - s_Time, 0.1f);
            s_Time = now;
        }
        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_Delta; } }
        /// <summary>
        /// This is the same as time because the stub has no timeScale, while in Unity the two
        /// differ once Time.timeScale is not 1.
        /// </summary>
        public static float unscaledTime { get { return s_Time; } }
        public static float unscaledDeltaTime { get { return s_Delta; } }
        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
    }

    public static class Debug
    {
        /// <summary>Where log lines go; the Player and tests may redirect it.</summary>
        public static TextWriter Output = Console.Error;
        static void Write(string kind, object message) { lock (Output) Output.WriteLine(kind + message); }
        public static void Log(object message) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string Data
        {
            get
            {
                string d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(d)) d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SnakeClient");
                return d;
            }
        }
        static string Dir(string sub) { string p = Path.Combine(Data, sub); Directory.CreateDirectory(p); return p; }
        public static string persistentDataPath { get { return Dir("persistent"); } }
        public static string temporaryCachePath { get { return Dir("cache"); } }
        public static string streamingAssetsPath { get { return Dir("streaming"); } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string version = "1.0.0";
        public static string bundleIdentifier = "com.snake.client";
        /// <summary>
        /// This is a fixed value, while Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate = 60;

        /// <summary>True once Quit went through without CancelQuit; the Player ends then.</summary>
        public static bool IsQuitting { get; private set; }
        static bool s_Cancel;
        public static void Quit()
        {
            s_Cancel = false;
            Engine.Broadcast("OnApplicationQuit");
            if (!s_Cancel) { IsQuitting = true; PlayerPrefs.Save(); }
        }
        public static void CancelQuit() { s_Cancel = true; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                    s_Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return s_Values;
            }
        }
        /// <summary>Forgets the cached values, so that the file is read again (a new start).</summary>
        public static void Reload() { s_Values = null; }
        /// <summary>
        /// Each set or delete writes the whole file at once, while Unity keeps changes in memory
        /// until Save or a normal quit.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v; return Values.TryGetValue(key, out v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void Save() { if (s_Values != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values)); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { m_Text = text; }
        readonly string m_Text;
        public string text { get { return m_Text; } }
    }

    public static class Resources
    {
        /// <summary>The project's Resources/ folder, copied beside the assemblies by the build.</summary>
        public static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                // For any type but TextAsset, a new empty instance named after the file is
                // returned and the file's contents are never read, while Unity loads the asset's
                // data.
                Object o = typeof(T) == typeof(TextAsset) ? new TextAsset(File.ReadAllText(f)) : (Object)Activator.CreateInstance(typeof(T), true);
                o.name = Path.GetFileName(path);
                return o as T;
            }
            return null;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 96f; } }
        public static int sleepTimeout;
        public static bool fullScreen;
        /// <summary>
        /// Only fullScreen is kept here, so width and height stay at 1280 by 720, while Unity
        /// changes the resolution.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { fullScreen = fullscreen; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class SystemInfo
    {
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
        public static string processorType { get { return Environment.ProcessorCount + " cores"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceModel { get { return "Desktop"; } }
    }
}
