// Stand-in for the Unity engine (UnityEngine): lights, reflection probes and render settings keep their values.
namespace UnityEngine
{
    /// <summary>Light: values kept.</summary>
    public class Light : Component
    {
        public bool enabled { get; set; } = true;
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public Texture cookie { get; set; }
    }

    /// <summary>Reflection probe: values kept.</summary>
    public class ReflectionProbe : Component
    {
        public bool enabled { get; set; } = true;
        public float intensity { get; set; } = 1f;
    }

    /// <summary>Scene render settings: values kept.</summary>
    public static class RenderSettings
    {
        public static float fogDensity { get; set; } = 0.01f;

        static RenderSettings()
        {
            Engine.RegisterReset(() => fogDensity = 0.01f);
        }
    }
}
