using UnityEngine;

public class GetTerrainTexture : MonoBehaviour
{

    public int surfaceIndex = 0; // Trigger Sound

    public float updateTick = 0.25f; // How reguarly it updates texture data per second, max 0.5 (half a second), Min 0.04 (25th of a second)

    public LayerMask terrainRayLayer;
    private RaycastHit hit;

    // Start is called before the first frame update
    void Start()
    {
        // The interval is read once here, so changing updateTick later has no effect until the
        // component restarts.
        InvokeRepeating("RunUpdate", 0f, updateTick);
    }

    float[] GetTextureMix(Vector3 WorldPos)
    {
        // returns an array containing the relative mix of textures
        // on the main terrain at this world position.

        // The number of values in the array will equal the number
        // of textures added to the terrain.

        int alphamapX = (int)(((WorldPos.x - ActiveTerrainChanger.terrainPos.x) / ActiveTerrainChanger.activeTerrain.terrainData.size.x) * ActiveTerrainChanger.activeTerrain.terrainData.alphamapWidth);
        int alphamapZ = (int)(((WorldPos.z - ActiveTerrainChanger.terrainPos.z) / ActiveTerrainChanger.activeTerrain.terrainData.size.z) * ActiveTerrainChanger.activeTerrain.terrainData.alphamapHeight);

        float[,,] splatmapData = ActiveTerrainChanger.activeTerrain.terrainData.GetAlphamaps(alphamapX, alphamapZ, 1, 1);


        // The third dimension of the alphamap is the terrain layer, so there is one weight per
        // layer.
        float[] cellMix = new float[splatmapData.GetUpperBound(2) + 1];

        for (int n = 0; n < cellMix.Length; n++)
        {
            cellMix[n] = splatmapData[0, 0, n];
        }
        return cellMix;


    }

    int GetMainTexture(Vector3 WorldPos)
    {
        // returns the zero-based index of the most dominant texture
        // on the main terrain at this world position.
        float[] mix = GetTextureMix(WorldPos);

        // Ties keep the lower index. If every weight is 0, index 0 is returned.
        float maxMix = 0;
        int maxIndex = 0;


        // loop through each mix value and find the maximum
        for (int n = 0; n < mix.Length; n++)
        {
            if (mix[n] > maxMix)
            {
                maxIndex = n;

                maxMix = mix[n];
            }
        }
        return maxIndex;
    }

    private void RunUpdate()
    {
        // The ray starts 4 units above the player, so it still hits the ground when the pivot sits
        // slightly below the surface. Caves are skipped entirely.
        if (!SceneUtils.IsCave() && (Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 4f, transform.position.z), Vector3.down, out hit, 100f, terrainRayLayer)))
        {
            if (hit.collider.tag == "Terrain")
            {
                // The terrain change is raised before sampling, so the active terrain is the one
                // hit. The texture itself is read at the player's position, not at the hit point.
                EventHandler.OnChangeTerrain(hit.collider);
                if (ActiveTerrainChanger.activeTerrain)
                {
                    surfaceIndex = GetMainTexture(transform.position);
                }
            }
        }
    }
}
