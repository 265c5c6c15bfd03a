/*
 * Polls whether this object has dropped below the nearest active terrain's surface and, when it
 * has, either raises UnderTerrain or lifts the object back onto the surface. Start picks a
 * terrain, and Update runs the check at most every checkFrequency seconds. When
 * updateNearestTerrain is set, Update also picks the terrain again every terrainUpdateTime
 * seconds.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// <para>QoL script that checks if a child go is under some terrain and sends an event out if that happens</para>
/// </summary>
public class UnderTerrainChecker : MonoBehaviour
{
    public float underPadding = 0.05f;
    public float resetHeightPadding = 0.5f;
    public float checkFrequency = 0.2f;

    private float nextCheck;
    private Terrain terrain;

    public bool updateNearestTerrain;
    public float terrainUpdateTime = 5f;
    private float nextTerrainUpdate;

    public bool isUnderTerrain
    {
        get
        {
            if (!terrain)
                return false;

            // With the surface at 10 and underPadding 0.05, y 9.9 counts as under (9.95 < 10) but
            // y 9.96 does not.
            return transform.position.y + underPadding < terrainSampleHeight;
        }
    }

    private float terrainSampleHeight
    {
        get
        {
            if (!terrain)
            {
                return transform.position.y + underPadding;
            }

            // SampleHeight is relative to the terrain's own origin, so the terrain's world y is
            // added.
            return terrain.SampleHeight(transform.position) + terrain.GetPosition().y;
        }
    }

    public Vector3 terrainSamplePos
    {
        get { return new Vector3(transform.position.x, terrainSampleHeight, transform.position.z); }
    }

    public delegate void UnderTerrainHandler(UnderTerrainChecker checker);
    public event UnderTerrainHandler UnderTerrain;

    #region Monobehaviour methods

    void Start()
    {
        terrain = GetClosestTerrain(transform.position);
    }

    void Update()
    {
        CheckForUnderTerrain();

        if (!updateNearestTerrain || Time.time <= nextTerrainUpdate)
            return;

        nextTerrainUpdate = Time.time + terrainUpdateTime;
        terrain = GetClosestTerrain(transform.position);
    }

    private void CheckForUnderTerrain()
    {
        if (Time.time <= nextCheck)
            return;

        nextCheck = Time.time + checkFrequency;

        if (isUnderTerrain)
            HandleUnderTerrain();
    }


    #endregion

    #region private methods

    private void HandleUnderTerrain()
    {
        // A subscriber takes over the response entirely, and the object is not moved.
        if (UnderTerrain != null)
        {
            UnderTerrain(this);
            return;
        }

        //if we dont ahve an event subscriber just move the object to the ground at its current
        //xz position
        transform.position = terrainSamplePos + (Vector3.up * resetHeightPadding);
    }

    #endregion

    public static Terrain GetClosestTerrain(Vector3 pos)
    {
        var terrains = Terrain.activeTerrains.ToList();
        terrains.Sort((a, b) =>
        {
            var ac = GetTerrainCentre(a);
            var bc = GetTerrainCentre(b);

            // Distance is measured from PlayerInfo.position to each terrain centre with its height
            // set to pos.y. The list is ordered nearest first and index 0 is returned, or null
            // when there are no active terrains.
            float distToA = Vector3.Distance(PlayerInfo.position, new Vector3(ac.x, pos.y, ac.z));
            float distToB = Vector3.Distance(PlayerInfo.position, new Vector3(bc.x, pos.y, bc.z));

            if (distToA > distToB)
                return 1;

            return -1;
        });

        if (terrains == null || terrains.Count == 0)
            return null;

        return terrains[0];
    }

    private static Vector3 GetTerrainCentre(Terrain t)
    {
        var pos = t.GetPosition();
        var terrainSize = t.terrainData.size;
        // A terrain's position is its corner, so half its size is added: corner (100,0,200) with
        // size 500 by 500 gives centre (350,0,450).
        return new Vector3(pos.x + terrainSize.x / 2, pos.y, pos.z + terrainSize.z / 2);
    }
}
