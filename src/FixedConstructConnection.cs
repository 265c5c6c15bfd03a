/*
 * Holds serializable data for where constructs attach to each other. A connection has a
 * ConstructType and a set of points, and each point has a detection position, an attach position,
 * a floor offset and allowed rotations. FindClosestConnectionPoint picks the point nearest a world
 * position, filtering by floor while the player is inside a building. ColliderObjectPool keeps one
 * helper collider per world position, so points that share a position share a collider.
 */
using Stem;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.Rendering;
[System.Serializable]
public class FixedConstructConnection
{
    [SerializeField] private ConstructType _connectionType;
    public ConstructType connectionType { get { return _connectionType; } }

    public bool active = true;
    public bool interBuildingConnection = false;

    [SerializeField] private bool _spawnColliders = true;

    public bool spawnColliders { get { return _spawnColliders; } }

    [SerializeField] private FixedConnectionPoint[] _points = new FixedConnectionPoint[1];

    public FixedConnectionPoint[] points { get { return _points; } }

    public bool IsCompatibleConnection(ConstructType objectToPlace)
    {
        // Checks this connection's type against the type being placed, using Construct's shared
        // compatibility check.
        return Construct.CheckConstructCompatibilities(connectionType, objectToPlace);
    }

    /// <summary>
    /// Returns the point whose world attach position is nearest pos, or null when no point passes
    /// the filter. Inside a building a point is kept only if its floor, checker.floorNum +
    /// floorAdd, is at or below the global fade level. For ceiling or roof previews, points on a
    /// floor-0 checker also pass while the player is on floor 0. Example: checker on floor 1 with
    /// floorAdd 1 and fade level 1 gives floor 2, so the point is skipped.
    /// </summary>
    public FixedConnectionPoint FindClosestConnectionPoint(Construct checker, Vector3 pos)
    {
        FixedConnectionPoint closestPoint = null;
        float closestDist = 0f;
        foreach(FixedConnectionPoint point in points)
        {
            if(PlayerInfo.currentBuilding != null)
            {
                //check point validity
                int connectionsFloor = checker.floorNum + point.floorAdd;
                Construct targetConst = ConstructionPreviewer.previewTarget.GetComponent<Construct>();

                bool valid = connectionsFloor <= Building.globalFadeLevel;

                if((targetConst.constructType & ConstructType.ALL_CEILINGS_ROOFS) != 0)
                {
                    bool isValid = Building.playerFloorLevel == 0 && checker.floorNum == 0;

                    valid |= isValid;
                }

                if (!valid) continue;
            }



            float dist = Vector3.Distance(checker.transform.TransformPoint(point.position), pos);
            // The null test makes the first kept point the starting best, so the initial 0 in
            // closestDist is never compared.
            if(closestPoint == null || dist < closestDist)
            {
                closestPoint = point;
                closestDist = dist;
            }
        }
        return closestPoint;
    }
}
[System.Serializable]
public class FixedConnectionPoint
{
    public ConnectionShowType showWhen;
    public Vector3 detectionPos = Vector3.zero;
    public Vector3 position = Vector3.zero;
    public bool addsFloor;
    public int floorAdd;
    public bool relativeRotations; //if true, this bool will take the piece's rotation
    public Vector3[] rotations = new Vector3[1];

    public FixedConnectionPoint()
    {
        detectionPos = Vector3.zero;
        position = Vector3.zero;
        rotations = new Vector3[1];
    }
}

[System.Serializable]
public class ColliderObjectPool
{
    public BuildCollider prefab;
    /// <summary>
    /// A pool without a prefab reports None, so bitwise type matches against it never succeed.
    /// </summary>
    public ConstructType type { get { if (!prefab) return ConstructType.None; return prefab.type; } }
    public BuildHelperEntry pool = new BuildHelperEntry();

    public BuildCollider GetBuildCollider()
    {
        return GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
    }
    /// <summary>
    /// Returns the pooled collider at pos. Otherwise it creates one at the origin and keys it by
    /// pos, or returns null when createIfNull is false. Vector3 dictionary keys compare exactly, so
    /// nearly equal positions get separate colliders.
    /// </summary>
    public BuildCollider GetColliderAtPoint(Vector3 pos, bool createIfNull = true)
    {
        if (pool.ContainsKey(pos)) return pool[pos];
        if (createIfNull)
        {
            var collider = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            pool.Add(pos, collider);
            return collider;
        }
        return null;



    }
}
[System.Serializable]
public class BuildHelperEntry : UnitySerializedDictionary<Vector3, BuildCollider> { }
