// Stand-in for the Unity engine (UnityEngine): TerrainCollider, seen as a flat ground slab.
namespace UnityEngine
{
    /// <summary>A terrain's collider: a wide flat slab whose top is at the transform's height.</summary>
    public class TerrainCollider : Collider
    {
        private const float HalfWidth = 100000f;
        private const float Thickness = 1f;

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 position = transform.position;
            min = new Vector3(position.x - HalfWidth, position.y - Thickness, position.z - HalfWidth);
            max = new Vector3(position.x + HalfWidth, position.y, position.z + HalfWidth);
        }
    }
}
