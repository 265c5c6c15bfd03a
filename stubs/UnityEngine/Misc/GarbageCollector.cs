// Stand-in for the Unity engine (UnityEngine.Scripting): GarbageCollector keeps its mode; .NET's collector is untouched.
namespace UnityEngine.Scripting
{
    /// <summary>Incremental-collector switch: the mode is kept.</summary>
    public static class GarbageCollector
    {
        /// <summary>Collector modes.</summary>
        public enum Mode
        {
            Disabled = 0,
            Enabled = 1
        }

        public static Mode GCMode { get; set; } = Mode.Enabled;

        static GarbageCollector()
        {
            Engine.RegisterReset(() => GCMode = Mode.Enabled);
        }
    }
}
