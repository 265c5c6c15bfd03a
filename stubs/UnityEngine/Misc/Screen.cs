// Stand-in for the Unity engine (UnityEngine): Screen, QualitySettings, Cursor and SystemInfo keep their values.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>A display mode.</summary>
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    /// <summary>The window: 1920x1080 by default; SetResolution and fullScreen keep their values.</summary>
    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }

        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        /// <summary>
        /// A fixed list, whatever the machine; Unity lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 144 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 }
        };

        /// <summary>
        /// The new size counts at once here; Unity applies a resolution switch at the end of the
        /// frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        private static void Clear()
        {
            SetResolution(1920, 1080, true);
        }

        static Screen()
        {
            Clear();
            Engine.RegisterReset(Clear);
        }
    }

    /// <summary>Shadow quality levels.</summary>
    public enum ShadowQuality
    {
        Disable = 0,
        HardOnly = 1,
        All = 2
    }

    /// <summary>Quality settings: values kept.</summary>
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static ShadowQuality shadows { get; set; }
        private static int level;

        public static void SetQualityLevel(int index)
        {
            level = index;
        }

        public static int GetQualityLevel() => level;

        private static void Clear()
        {
            vSyncCount = 1;
            shadows = ShadowQuality.All;
            level = 0;
        }

        static QualitySettings()
        {
            Clear();
            Engine.RegisterReset(Clear);
        }
    }

    /// <summary>How the cursor is confined.</summary>
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    /// <summary>Hardware or software cursor.</summary>
    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    /// <summary>The mouse cursor: values kept.</summary>
    public static class Cursor
    {
        public static bool visible { get; set; }
        public static CursorLockMode lockState { get; set; }

        /// <summary>
        /// The arguments are ignored and nothing changes; Unity sets the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }

        private static void Clear()
        {
            visible = true;
            lockState = CursorLockMode.None;
        }

        static Cursor()
        {
            Clear();
            Engine.RegisterReset(Clear);
        }
    }

    /// <summary>Machine information: the real processor and memory; a nominal graphics device with 4 GB.</summary>
    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in";
        public static string operatingSystem => RuntimeInformation.OSDescription;
        /// <summary>
        /// This is the process architecture name; Unity gives the processor's own description.
        /// </summary>
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string graphicsDeviceVendor => "None";
        public static string graphicsDeviceName => "None";
        public static string graphicsDeviceVersion => "None";
        public static int graphicsShaderLevel => 50;
        public static int graphicsMemorySize => 4096;
    }
}
