// Stand-in for Unity's runtime services: the inspector attributes, Debug, Time, Application, Screen,
// PlayerPrefs and Random. Debug prints one line per message to standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// Unity keeps the menu name and order as componentMenu and componentOrder; here both are
        /// dropped.
        /// </summary>
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public static class Debug
    {
        private static readonly object s_Lock = new object();

        /// <summary>Writes one line to standard output; safe from any thread.</summary>
        internal static void Write(string line)
        {
            lock (s_Lock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write("[Log] " + Text(message)); }
        public static void LogWarning(object message) { Write("[Warning] " + Text(message)); }
        public static void LogError(object message) { Write("[Error] " + Text(message)); }
        public static void LogException(Exception exception) { Write("[Error] " + exception); }
    }

    public static class Time
    {
        /// <summary>The fixed length of one frame: 1/30 s.</summary>
        public const float FrameLength = 1f / 30f;

        private static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }

        internal static void BeginFrame()
        {
            frameCount++;
            // Each frame here lasts exactly FrameLength times timeScale, so 30 frames add one
            // second; Unity's deltaTime is the measured length of the last frame.
            deltaTime = FrameLength * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        private static string s_DataPath;
        private static string s_StreamingAssetsPath;

        /// <summary>
        /// These are fixed here; Unity reports whether it runs in the editor, whether play mode is
        /// on, and the real platform.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        /// <summary>False unless the host plays a mobile device.</summary>
        public static bool isMobilePlatform { get; set; }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static string dataPath
        {
            get { return s_DataPath ?? Path.GetFullPath("Assets"); }
            // This path can be set here; Unity's data, persistent, cache and streaming assets
            // paths are read-only.
            set { s_DataPath = value; }
        }

        public static string persistentDataPath { get; set; } = Path.GetFullPath(Path.Combine(".player", "persistent"));
        public static string temporaryCachePath { get; set; } = Path.GetFullPath(Path.Combine(".player", "cache"));

        public static string streamingAssetsPath
        {
            get { return s_StreamingAssetsPath ?? Path.Combine(dataPath, "StreamingAssets"); }
            set { s_StreamingAssetsPath = value; }
        }

        public static void Quit() { Engine.QuitRequested = true; }

        /// <summary>Whether this machine has a network to reach: a local one, or none.</summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
                    ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height can be set here; Unity's are read-only and follow the real screen or
        /// window.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96f;
    }

    /// <summary>Keeps its values in a JSON file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath)) return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>();
        }

        private static void Write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Read().TryGetValue(key, out string value) ? value : defaultValue;
        }

        /// <summary>
        /// Each set rewrites the file at once; Unity keeps changes in memory until PlayerPrefs.Save
        /// or until the application quits.
        /// </summary>
        public static void SetString(string key, string value)
        {
            var values = Read();
            values[key] = value;
            Write(values);
        }

        public static void DeleteKey(string key)
        {
            var values = Read();
            if (values.Remove(key)) Write(values);
        }
    }

    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed) { s_Random = new System.Random(seed); }

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }

        /// <summary>An int in [min, max).</summary>
        public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }
    }
}
