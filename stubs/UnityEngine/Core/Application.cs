// Stand-in for Unity's Application. Its folders come from settings, with defaults beside the program:
// UNITY_PERSISTENT_DATA_PATH (default <program>/PersistentData), UNITY_STREAMING_ASSETS_PATH
// (default <program>/StreamingAssets), UNITY_DATA_PATH (default the program's folder) and
// UNITY_TEMPORARY_CACHE_PATH (default a folder under the system's temporary folder).
using System;
using System.IO;

namespace UnityEngine
{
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

    public enum SystemLanguage
    {
        English = 10,
        Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static string version { get; set; } = "1.0.0";

        public static string identifier { get; set; } = "com.brira.tix";

        public static string productName { get; set; } = "briraTix";

        public static bool isEditor
        {
            // Always true here, whereas Unity answers true only when running inside the Editor.
            get { return true; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            // Always true here, while in Unity it is false in the Editor outside Play mode.
            get { return true; }
        }

        public static RuntimePlatform platform
        {
            // Fixed to LinuxEditor on every machine, while Unity reports the platform actually
            // running.
            get { return RuntimePlatform.LinuxEditor; }
        }

        public static SystemLanguage systemLanguage
        {
            // Always English here, while Unity reports the operating system's language.
            get { return SystemLanguage.English; }
        }

        public static string dataPath
        {
            get { return Folder("UNITY_DATA_PATH", AppContext.BaseDirectory.TrimEnd('/', '\\')); }
        }

        public static string persistentDataPath
        {
            get { return Folder("UNITY_PERSISTENT_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "PersistentData")); }
        }

        public static string streamingAssetsPath
        {
            get { return Folder("UNITY_STREAMING_ASSETS_PATH", Path.Combine(AppContext.BaseDirectory, "StreamingAssets")); }
        }

        public static string temporaryCachePath
        {
            get { return Folder("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(Path.GetTempPath(), "briraTix-cache")); }
        }

        private static string Folder(string setting, string fallback)
        {
            string path = Environment.GetEnvironmentVariable(setting);
            path = string.IsNullOrEmpty(path) ? fallback : path;
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// There is no browser here: the address is written to the log for whoever runs the app to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Runtime.Quit();
        }

        internal static void Write(LogType type, string message, string stackTrace)
        {
            Console.Error.WriteLine("[" + type + "] " + message + (stackTrace.Length > 0 ? Environment.NewLine + stackTrace : string.Empty));
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }
}
