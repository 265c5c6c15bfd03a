// Stand-in for the Unity engine (UnityEngine): Animator keeps its parameters and the states it was told to play; no animation runs.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Which clock an Animator follows.</summary>
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    /// <summary>The state a layer is in: the one last played, its normalized time advancing with the clock.</summary>
    public struct AnimatorStateInfo
    {
        internal int shortHash;
        internal int fullHash;
        internal float normalized;
        internal float stateLength;

        public int shortNameHash => shortHash;
        public int fullPathHash => fullHash;
        public float normalizedTime => normalized;
        public float length => stateLength;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == shortHash || hash == fullHash;
        }
    }

    /// <summary>
    /// Animator stand-in: parameters by name or hash, and per layer the state last played (Play/CrossFade),
    /// whose normalized time runs at speed over a state length of one second. Root motion is zero; events are not fired.
    /// </summary>
    public class Animator : Component
    {
        private const float StateLength = 1f;

        private sealed class LayerState
        {
            internal int shortHash;
            internal int fullHash;
            internal float startNormalized;
            internal float startClock;
        }

        private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        private readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Base Layer", 0 } };
        private readonly Dictionary<int, LayerState> states = new Dictionary<int, LayerState>();
        private float manualTime;
        private float speedValue = 1f;

        public bool enabled { get; set; } = true;
        public AnimatorUpdateMode updateMode { get; set; }

        public float speed
        {
            get { return speedValue; }
            set
            {
                foreach (LayerState s in states.Values)
                {
                    s.startNormalized = Normalized(s);
                    s.startClock = Clock;
                }
                speedValue = value;
            }
        }

        public Vector3 deltaPosition => Vector3.zero;
        public Quaternion deltaRotation => Quaternion.identity;
        public Quaternion rootRotation => transform.rotation;

        /// <summary>A stable 32-bit hash of a name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public bool GetBool(string name) => parameters.TryGetValue(StringToHash(name), out object v) && v is bool b && b;

        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public float GetFloat(string name) => parameters.TryGetValue(StringToHash(name), out object v) && v is float f ? f : 0f;

        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public int GetInteger(string name) => parameters.TryGetValue(StringToHash(name), out object v) && v is int i ? i : 0;

        /// <summary>A trigger is a bool that stays set (no transition consumes it here); GetBool reads it.</summary>
        public void SetTrigger(string name) => parameters[StringToHash(name)] = true;

        /// <summary>Layer 0 is "Base Layer"; other layer names get the next index the first time they are asked for.</summary>
        public int GetLayerIndex(string layerName)
        {
            if (!layers.TryGetValue(layerName, out int index))
            {
                index = layers.Count;
                layers[layerName] = index;
            }
            return index;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(stateName, StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(null, stateNameHash, layer, normalizedTime);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            Enter(stateName, StringToHash(stateName), layer, normalizedTimeOffset);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!states.TryGetValue(layerIndex, out LayerState s))
            {
                return new AnimatorStateInfo { stateLength = StateLength };
            }
            return new AnimatorStateInfo { shortHash = s.shortHash, fullHash = s.fullHash, normalized = Normalized(s), stateLength = StateLength };
        }

        /// <summary>Back to the initial state: no state played and parameters cleared.</summary>
        public void Rebind()
        {
            parameters.Clear();
            states.Clear();
        }

        /// <summary>Advances the played states by deltaTime, on top of the game clock.</summary>
        public void Update(float deltaTime)
        {
            manualTime += deltaTime;
        }

        private float Clock => (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time) + manualTime;

        private float Normalized(LayerState s) => s.startNormalized + (Clock - s.startClock) * speedValue / StateLength;

        private void Enter(string stateName, int hash, int layer, float normalizedTime)
        {
            if (layer < 0)
            {
                layer = 0;
            }
            string layerName = "Base Layer";
            foreach (KeyValuePair<string, int> pair in layers)
            {
                if (pair.Value == layer)
                {
                    layerName = pair.Key;
                }
            }
            states[layer] = new LayerState
            {
                shortHash = hash,
                fullHash = stateName != null ? StringToHash(layerName + "." + stateName) : hash,
                startNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime,
                startClock = Clock
            };
        }
    }
}
