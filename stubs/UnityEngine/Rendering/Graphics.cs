// Stand-in for the Unity engine (UnityEngine): Graphics, GUI and Gizmos draw nothing.
namespace UnityEngine
{
    /// <summary>Immediate drawing: nothing is drawn.</summary>
    public static class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn.</summary>
    public static class GUI
    {
        public static void Box(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text)
        {
        }
    }

    /// <summary>Editor gizmos: the colour is kept, nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
        }

        public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
        }
    }
}
