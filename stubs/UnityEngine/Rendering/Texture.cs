// Stand-in for the Unity engine (UnityEngine): textures and sprites (sizes kept, nothing drawn).
namespace UnityEngine
{
    /// <summary>Base texture: a size.</summary>
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>Texture2D stand-in.</summary>
    public class Texture2D : Texture
    {
        private Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>Render target formats used by src.</summary>
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        RHalf = 15
    }

    /// <summary>Colour space of a render target.</summary>
    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2
    }

    /// <summary>Render target stand-in: a size; temporaries are plain new objects.</summary>
    public class RenderTexture : Texture
    {
        private RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    /// <summary>Sprite: a rectangle of a texture, sized in world units by pixelsPerUnit.</summary>
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector2 pivot { get; private set; }

        /// <summary>pivot is normalized (0..1 of the rect), as in Unity's Sprite.Create.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                return new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f), size);
            }
        }
    }
}
