// Stand-in for the Unity engine (UnityEngine): ParticleSystem keeps its values and play state; no particles exist.
namespace UnityEngine
{
    /// <summary>Particle system: Play/Stop/isPlaying and the main module's values.</summary>
    public class ParticleSystem : Component
    {
        private MinMaxCurve lifetime = new MinMaxCurve(5f);
        private MinMaxGradient color = new MinMaxGradient(Color.white);

        public bool isPlaying { get; private set; }

        public MainModule main => new MainModule(this);

        public Color startColor
        {
            get { return color.color; }
            set { color = new MinMaxGradient(value); }
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>A constant value (curves are not modelled).</summary>
        public struct MinMaxCurve
        {
            public float constant { get; set; }

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>A single colour (gradients are not modelled).</summary>
        public struct MinMaxGradient
        {
            public Color color { get; set; }

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        /// <summary>View on the system's main settings; writes go to the system, as in Unity.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve startLifetime
            {
                get { return system.lifetime; }
                set { system.lifetime = value; }
            }

            public MinMaxGradient startColor
            {
                get { return system.color; }
                set { system.color = value; }
            }
        }
    }
}
