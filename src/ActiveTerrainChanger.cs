/*
 * Each terrain listens for ChangeTerrain and, when the collider passed belongs to its own
 * GameObject, writes itself and its position into static fields that every instance shares.
 */
using UnityEngine;

public class ActiveTerrainChanger : MonoBehaviour
{
    public static Terrain activeTerrain;
    public static Vector3 terrainPos;

    Terrain terrain;

    void Awake()
    {
        terrain = GetComponent<Terrain>();
    }

    private void OnEnable()
    {
        EventHandler.ChangeTerrain += OnChangeTerrain;
    }
    private void OnDisable()
    {
        EventHandler.ChangeTerrain -= OnChangeTerrain;
    }

    private void OnChangeTerrain(Collider c)
    {
        if (c.gameObject == gameObject)
        {
            activeTerrain = terrain;
            terrainPos = transform.position;
        }
    }
}
