// Stand-in for the Unity engine (UnityEngine): Material, MaterialPropertyBlock and Shader keep their property values.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Shader stand-in: a name, and the global property-name-to-id table.</summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// Always gives a new Shader with the asked name, even for a name no shader has; Unity's
        /// Shader.Find gives null when the shader is not found.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                {
                    id = ids.Count + 1;
                    ids[name] = id;
                }
                return id;
            }
        }
    }

    /// <summary>Reads and copies of property values kept by id (a plain dictionary, so Instantiate copies it).</summary>
    internal static class PropertyValues
    {
        internal static T Get<T>(Dictionary<int, object> values, int id, T fallback)
        {
            return values.TryGetValue(id, out object v) && v is T t ? t : fallback;
        }

        internal static float GetFloat(Dictionary<int, object> values, int id)
        {
            if (!values.TryGetValue(id, out object v))
            {
                return 0f;
            }
            return v is int i ? i : v is float f ? f : 0f;
        }

        internal static void Copy(Dictionary<int, object> from, Dictionary<int, object> to)
        {
            to.Clear();
            foreach (KeyValuePair<int, object> pair in from)
            {
                to[pair.Key] = pair.Value;
            }
        }
    }

    /// <summary>Material stand-in: a shader and property values kept in a dictionary; nothing is drawn.</summary>
    public class Material : Object
    {
        internal readonly Dictionary<int, object> props = new Dictionary<int, object>();
        internal Renderer owner;

        public Shader shader { get; set; }

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            PropertyValues.Copy(source.props, props);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        /// <summary>
        /// True only once a value has been set for the name on this material or copied from its
        /// source; Unity answers by whether the shader declares the property.
        /// </summary>
        public bool HasProperty(string name) => props.ContainsKey(Shader.PropertyToID(name));

        public void SetFloat(string name, float value) => props[Shader.PropertyToID(name)] = value;
        public void SetFloat(int id, float value) => props[id] = value;
        public float GetFloat(string name) => PropertyValues.GetFloat(props, Shader.PropertyToID(name));

        public int GetInt(string name) => (int)PropertyValues.GetFloat(props, Shader.PropertyToID(name));

        public void SetColor(string name, Color value) => props[Shader.PropertyToID(name)] = value;
        public Color GetColor(string name) => PropertyValues.Get(props, Shader.PropertyToID(name), default(Color));

        public void SetVector(string name, Vector4 value) => props[Shader.PropertyToID(name)] = value;

        public void SetTexture(string name, Texture value) => props[Shader.PropertyToID(name)] = value;

        /// <summary>
        /// Does nothing and always reports success; Unity's SetPass activates the pass for drawing
        /// and can return false.
        /// </summary>
        public bool SetPass(int pass) => true;
    }

    /// <summary>Per-renderer property overrides, kept by value.</summary>
    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> props = new Dictionary<int, object>();

        public void SetFloat(string name, float value) => props[Shader.PropertyToID(name)] = value;
        public float GetFloat(string name) => PropertyValues.GetFloat(props, Shader.PropertyToID(name));

        public void SetColor(string name, Color value) => props[Shader.PropertyToID(name)] = value;
        public Color GetColor(string name) => PropertyValues.Get(props, Shader.PropertyToID(name), default(Color));
    }
}
