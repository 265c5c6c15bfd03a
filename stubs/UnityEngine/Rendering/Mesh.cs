// Stand-in for the Unity engine (UnityEngine): Mesh data arrays, MeshFilter and CombineInstance.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Mesh stand-in holding real vertex data.</summary>
    public sealed class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        internal MeshFilter owner;

        public Vector3[] vertices
        {
            get { return (Vector3[])vertexArray.Clone(); }
            set { vertexArray = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        /// <summary>
        /// Always 1 in this stub, unlike Unity, which reports how many submeshes the mesh has.
        /// </summary>
        public int subMeshCount { get { return 1; } }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(vertexArray[0], Vector3.zero);
            foreach (Vector3 v in vertexArray)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> verts = new List<Vector3>();
            List<int> tris = new List<int>();
            foreach (CombineInstance c in combine)
            {
                if (c.mesh == null)
                {
                    continue;
                }
                int offset = verts.Count;
                foreach (Vector3 v in c.mesh.vertexArray)
                {
                    verts.Add(c.transform.MultiplyPoint3x4(v));
                }
                foreach (int t in c.mesh.triangles)
                {
                    tris.Add(t + offset);
                }
            }
            vertexArray = verts.ToArray();
            triangles = tris.ToArray();
            // Colours are dropped and subMeshIndex is ignored here; Unity's CombineMeshes keeps
            // the sources' vertex colours.
            colors = new Color[0];
            RecalculateBounds();
        }

        internal void CopyFrom(Mesh source)
        {
            vertexArray = (Vector3[])source.vertexArray.Clone();
            triangles = (int[])source.triangles.Clone();
            colors = (Color[])source.colors.Clone();
            bounds = source.bounds;
        }
    }

    /// <summary>One mesh and its matrix for Mesh.CombineMeshes.</summary>
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    /// <summary>Holds a mesh; mesh gives this filter its own copy on first access, as Unity does.</summary>
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && sharedMesh.owner != this)
                {
                    Mesh copy = new Mesh();
                    copy.CopyFrom(sharedMesh);
                    copy.name = sharedMesh.name + " Instance";
                    copy.owner = this;
                    sharedMesh = copy;
                }
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                if (value != null)
                {
                    value.owner = this;
                }
            }
        }
    }
}
