// Stand-in for the Unity engine (UnityEngine): Application.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Platform the player runs on.</summary>
    public enum RuntimePlatform
    {
        /// <summary>
        /// Holds only some of Unity's platform values.
        /// </summary>
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        PS4 = 25,
        XboxOne = 27,
        Switch = 32,
        GameCoreXboxSeries = 36,
        GameCoreXboxOne = 37,
        PS5 = 38,
    }

    /// <summary>Application state; paths and focus are set by the host through Engine.</summary>
    public static class Application
    {
        /// <summary>Receives every log message.</summary>
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string persistentPath;

        public static event LogCallback logMessageReceived;
        public static event Action<bool> focusChanged;

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused { get; private set; } = true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed whatever the host runs on; Unity reports the actual platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static string productName => "Game";
        public static string companyName => "Company";
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    persistentPath = Path.Combine(Path.GetTempPath(), "unity-standin-persistent");
                }
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
        }

        public static void Quit() => Quit(0);

        /// <summary>
        /// The exit code is ignored; Unity passes it to the process as it quits.
        /// </summary>
        public static void Quit(int exitCode)
        {
            Engine.RequestQuit();
        }

        public static void OpenURL(string url)
        {
            // Only logs the URL; Unity opens it with the system's handler.
            Debug.Log("OpenURL: " + url);
        }

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType)
        {
        }

        internal static void SetPersistentDataPath(string path)
        {
            persistentPath = path;
            PlayerPrefs.Clear();
        }

        internal static void SetFocused(bool focused)
        {
            isFocused = focused;
            focusChanged?.Invoke(focused);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void Clear()
        {
            persistentPath = null;
            logMessageReceived = Engine.Prune(logMessageReceived);
            focusChanged = Engine.Prune(focusChanged);
            isFocused = true;
            runInBackground = false;
            targetFrameRate = -1;
        }
    }
}
