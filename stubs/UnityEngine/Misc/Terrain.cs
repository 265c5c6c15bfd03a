// Stand-in for the Unity engine (UnityEngine): Terrain (flat, at its transform's height), TerrainData alphamaps as arrays, WindZone.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Terrain data: a size and splat weights held in a [y, x, layer] array.</summary>
    public sealed class TerrainData : Object
    {
        private float[,,] alphamaps = new float[1, 1, 1];

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public int alphamapWidth => alphamaps.GetLength(1);
        public int alphamapHeight => alphamaps.GetLength(0);
        public int alphamapLayers => alphamaps.GetLength(2);

        /// <summary>Weights of the block [y..y+height, x..x+width]; cells outside the map read the nearest edge.</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            float[,,] result = new float[height, width, alphamapLayers];
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    int sy = Mathf.Clamp(y + j, 0, alphamapHeight - 1);
                    int sx = Mathf.Clamp(x + i, 0, alphamapWidth - 1);
                    for (int l = 0; l < alphamapLayers; l++)
                    {
                        result[j, i, l] = alphamaps[sy, sx, l];
                    }
                }
            }
            return result;
        }

        /// <summary>Replaces the whole alphamap (Unity writes a block at x, y; here the map is the array given).</summary>
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            alphamaps = (float[,,])map.Clone();
        }
    }

    /// <summary>A flat terrain at its transform's height.</summary>
    public class Terrain : Component
    {
        public bool enabled { get; set; } = true;
        public TerrainData terrainData { get; set; } = new TerrainData();
        public float detailObjectDensity { get; set; } = 1f;
        public float detailObjectDistance { get; set; } = 80f;
        public bool castShadows { get; set; } = true;

        public static Terrain activeTerrain
        {
            get
            {
                Terrain[] active = activeTerrains;
                return active.Length > 0 ? active[0] : null;
            }
        }

        public static Terrain[] activeTerrains
        {
            get
            {
                List<Terrain> active = new List<Terrain>();
                foreach (Terrain t in Engine.FindObjects(typeof(Terrain), false))
                {
                    if (t.enabled)
                    {
                        active.Add(t);
                    }
                }
                return active.ToArray();
            }
        }

        public Vector3 GetPosition() => transform.position;

        /// <summary>Height at the point relative to the terrain's position, as in Unity: 0 on this flat terrain.</summary>
        public float SampleHeight(Vector3 worldPosition) => 0f;
    }

    /// <summary>Wind zone: values kept.</summary>
    public class WindZone : Component
    {
        public float windMain { get; set; } = 1f;
    }
}
