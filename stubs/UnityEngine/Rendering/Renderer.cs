// Stand-in for the Unity engine (UnityEngine): renderers; nothing is drawn, every enabled renderer on an active object counts as seen.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base renderer: materials, property block, bounds and visibility messages.</summary>
    public class Renderer : Component
    {
        private static readonly List<Renderer> changed = new List<Renderer>();
        private static readonly HashSet<Renderer> seen = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);

        private bool enabledValue = true;
        private Material[] shared = new Material[0];
        private readonly Dictionary<int, Dictionary<int, object>> blocks = new Dictionary<int, Dictionary<int, object>>();

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                enabledValue = value;
                changed.Add(this);
            }
        }

        public bool isVisible => enabledValue && gameObject != null && gameObject.activeInHierarchy;

        public bool receiveShadows { get; set; } = true;

        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;

        internal override void EngineActiveChanged(bool active)
        {
            changed.Add(this);
        }

        /// <summary>
        /// Sends OnBecameVisible / OnBecameInvisible for the renderers whose isVisible changed since the last call.
        /// Runs after each fixed step, so the object's scripts are awake (and started) when the message comes, as
        /// with Unity's render-time visibility.
        /// </summary>
        private static void SendVisibility()
        {
            Renderer[] batch = changed.ToArray();
            changed.Clear();
            foreach (Renderer r in batch)
            {
                if (r.destroyed)
                {
                    seen.Remove(r);
                    continue;
                }
                bool now = r.isVisible;
                if (now == seen.Contains(r))
                {
                    continue;
                }
                if (now)
                {
                    seen.Add(r);
                }
                else
                {
                    seen.Remove(r);
                }
                r.gameObject.SendMessage(now ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
            }
        }

        static Renderer()
        {
            Engine.AfterFixedUpdate += SendVisibility;
            Engine.RegisterReset(() =>
            {
                changed.Clear();
                seen.Clear();
            });
        }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                if (shared.Length == 0)
                {
                    shared = new Material[1];
                }
                shared[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        public Material material
        {
            get
            {
                Material[] own = materials;
                return own.Length > 0 ? own[0] : null;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>Per-renderer copies of the shared materials, made on first access as Unity does.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++)
                {
                    if (shared[i] != null && shared[i].owner != this)
                    {
                        Material copy = new Material(shared[i]);
                        copy.name = shared[i].name + " (Instance)";
                        copy.owner = this;
                        shared[i] = copy;
                    }
                }
                return (Material[])shared.Clone();
            }
            set { sharedMaterials = value; }
        }

        public void GetSharedMaterials(List<Material> m)
        {
            m.Clear();
            m.AddRange(shared);
        }

        public void GetMaterials(List<Material> m)
        {
            m.Clear();
            m.AddRange(materials);
        }

        /// <summary>Keeps a copy of the block's values; materialIndex -1 is the whole renderer.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex = -1)
        {
            if (properties == null)
            {
                blocks.Remove(materialIndex);
                return;
            }
            Dictionary<int, object> kept = new Dictionary<int, object>();
            PropertyValues.Copy(properties.props, kept);
            blocks[materialIndex] = kept;
        }

        /// <summary>Fills dest with the values last set for materialIndex (empty when none).</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex = -1)
        {
            dest.props.Clear();
            if (blocks.TryGetValue(materialIndex, out Dictionary<int, object> kept))
            {
                PropertyValues.Copy(kept, dest.props);
            }
        }
    }

    /// <summary>Mesh renderer.</summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Skinned mesh renderer: mesh and bones kept.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];

        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh != null)
            {
                mesh.CopyFrom(sharedMesh);
            }
        }
    }

    /// <summary>Sprite renderer: sprite and tint kept.</summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Line renderer: its points kept.</summary>
    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get { return points.Length; }
            set { System.Array.Resize(ref points, value); }
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;

        public Vector3 GetPosition(int index) => points[index];
    }
}
