/*
 * Holds one placeable object's placement rules, together with the physics box tests that enforce
 * them against the object's Transform. Each BoxCastInfo supplies a local position, a size and an
 * orientation. These become an OverlapBox or CheckBox with half-extents of size / 2, and the hits
 * are then filtered by layer, tag or layer name. CheckForContacts also writes the static
 * Construct.closestConstruct and ConstructionPreviewer.closestPlaceble, so calling it changes
 * state that other code reads. The connection helpers only consider connections marked active and
 * only return snap points within snapDistance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ParadoxNotion.Serialization;

[CreateAssetMenu(fileName = "Build Settings", menuName = "Build Settings")]
public class BuildSettings : ScriptableObject
{
    /// <summary>
    /// These are layers 22, 23, 26 and 30. Each term is a distinct bit, so adding them gives the
    /// same mask as OR-ing them.
    /// </summary>
    public static int constructLayers = ((1 << 22) + (1 << 23) + (1 << 26) + (1 << 30));
    public LayerMask additionalBuildRayInteract;
    [SerializeField] bool addFloor;
    [SerializeField] bool _requiresContact = true;
    [SerializeField] LayerMask _obstructions = (LayerMask)0;
    public bool placeOnRoofLevel=true;
    [SerializeField] int _minContacts;
    [SerializeField] int _snapDistance = 2;
    [SerializeField] BoxCastInfo[] _checkVolumes = new BoxCastInfo[0];
    [SerializeField] BoxCastInfo[] _playerCheckVolume = new BoxCastInfo[0];
    [SerializeField] LayerMask _validContacts = (LayerMask)0;
    [SerializeField] BoxCastInfo[] _contactVolumes = new BoxCastInfo[0];
    public static ConstructType standardBuildRay = ConstructType.Foundation | ConstructType.Wall | ConstructType.Door | ConstructType.Ceiling | ConstructType.Window;
    public ConstructType buildRayInteract = standardBuildRay;
    [SerializeField] ConstructType constructObstructions = ConstructType.All;
    [SerializeField] public bool stackSurface=false;
    [SerializeField] BoxCastInfo[] _terrainVolumes = new BoxCastInfo[0];
    [SerializeField] BoxCastInfo[] _buildSeperator = new BoxCastInfo[0];
    [SerializeField, Tooltip("Constructs to attach too")] FixedConstructConnection[] _connections = new FixedConstructConnection[0];
    [SerializeField] ConstructType _connectionTypes;
    /// <summary>
    /// When any fixed connections exist, the mask is rebuilt from the active ones and cached in
    /// _connectionTypes; otherwise the serialized value is returned as is. For example, an active
    /// Wall connection and an inactive Door connection give Wall.
    /// </summary>
    public ConstructType connectionTypes
    {
        get
        {
            if (connections.Length > 0)
            {
                ConstructType con = ConstructType.None;
                foreach (var c in connections)
                {
                    con = c.active ? con | c.connectionType : con;
                }
                _connectionTypes = con;
            }
            return _connectionTypes;
        }
    }
    public ConstructType contactTypes;
    public ConstructType ignoreMask;
    public bool contactSetsClosestConstruct;
    public Vector3 pointerOffset;
    public Vector3 pointerRotation;
    public LayerMask obstructions { get { return _obstructions; } }
    public int snapDistance { get { return _snapDistance; } }
    public BoxCastInfo[] terrainVolumes { get { return _terrainVolumes; } }
    public BoxCastInfo[] buildSeperator { get { return _buildSeperator; } }
    public BoxCastInfo[] checkVolumes { get { return _checkVolumes; } }
    public BoxCastInfo[] playerVolumes { get { return _playerCheckVolume; } }
    public BoxCastInfo[] contactVolumes { get { return _contactVolumes; } }
    public LayerMask validContacts { get { return _validContacts; } }
    public int minContacts { get { return _minContacts; } }
    public FixedConstructConnection[] connections { get { return _connections; } }

    public bool requiresContact { get { return _requiresContact; } }

    //RAYCAST FUNCTIONS//
    public virtual bool CheckForTerrainObstruction(Transform t)
    {
        // Both branches break, so only the first terrain volume is ever tested. The result is true
        // when that box touches the Terrain or Water layer, and false when no terrain volumes
        // exist.
        bool obs = false;
        if (terrainVolumes != null && terrainVolumes.Length > 0)
        {
            foreach (var cast in terrainVolumes)
            {
                LayerMask mask = 1 << LayerMask.NameToLayer("Terrain") | 1 << LayerMask.NameToLayer("Water");
                Collider[] hitInfo = Physics.OverlapBox(t.transform.TransformPoint(cast.position), cast.size / 2f, cast.CastOrientation(t.transform), mask);
                if (hitInfo.Length == 0)
                {
                    obs = false; 
                    break;
                }
                else
                {
                    obs = true; break;
                }
            }
        }
        return obs;
    }
    /// <summary>
    /// Returns true when any separator box hits a collider on the listed layers that belongs to a
    /// different building, or hits anything at all when nothing has been snapped to.
    /// </summary>
    public virtual bool OverlappingOtherBuilding(Transform t, Construct snappedTo)
    {
        if (buildSeperator != null && buildSeperator.Length > 0)
        {
            foreach (var cast in buildSeperator)
            {
                // Layers 22, 30 and 31; an empty volume is skipped and the next one is still
                // checked.
                LayerMask mask = (LayerMask)((1 << 22) | (1 << 30) | (1 << 31));
                Collider[] hitInfo = Physics.OverlapBox(t.transform.TransformPoint(cast.position), cast.size / 2f, cast.CastOrientation(t.transform), mask);
                if (hitInfo.Length == 0)
                {
                    continue;
                }
                foreach (var h in hitInfo)
                {
                    Debug.DrawLine(t.position+Vector3.up, h.transform.position, Color.cyan);
                    // With no snap target, the first hit counts as an overlap.
                    if (snappedTo == null) return true;
                    // A hit is ignored when its parent has no Construct or belongs to the snapped
                    // construct's building. The hit must have a parent transform.
                    if (h.transform.parent.TryGetComponent<Construct>(out Construct c) && c.building != snappedTo.building) return true;
                }
            }
        }
        return false;
    }
    public virtual bool CheckForObstructions(Transform t)
    {
        // A hit on a construct layer obstructs only if its tag contains "Obstruction". A hit on
        // any other layer in the obstructions mask obstructs unless it is tagged PlayerAudio.
        bool obs = false;
        if (checkVolumes != null)
        {
            foreach (var cast in checkVolumes)
            {
                Collider[] hitInfo = Physics.OverlapBox(t.transform.TransformPoint(cast.position), cast.size / 2f, cast.CastOrientation(t.transform), obstructions);
                if (hitInfo.Length == 0)
                {
                    obs = false;
                }
                else
                {
                    foreach (var hit in hitInfo)
                    {
                        // For example, a wall on layer 23 whose tag lacks "Obstruction" does not
                        // block placement.
                        if ((constructLayers & (1 << hit.gameObject.layer)) != 0)
                        {
                            if (hit.tag.Contains("Obstruction"))
                            {
                                obs = true;
                                break;
                            }
                        }

                        else if (hit.tag != "PlayerAudio")
                            obs = true;
                    }
                    // Stopping here keeps a later empty volume from resetting obs back to false.
                    if (obs)
                        break;

                }
            }
        }
        // Any collider on layer 19 inside a player check volume blocks placement, even when every
        // check volume passed.
        if (_playerCheckVolume != null)
            foreach (var cast in _playerCheckVolume)
            {
                var type = (LayerMask)(1 << 19);
                var hitInfo = Physics.OverlapBox(t.transform.TransformPoint(cast.position), cast.size / 2f, cast.CastOrientation(t.transform), type);
                if (hitInfo != null && hitInfo.Length > 0)
                {
                    obs = true;
                    break;
                }
            }
        return obs;

    }
    
    /// <summary>
    /// A debug aid: every collider found in the box gets a yellow line and a magenta up-ray drawn
    /// for 2 seconds, plus a log line naming it, the check type and its layer.
    /// </summary>
    private void PrintCheckBoxInfo(BoxCastInfo b, Transform t, LayerMask mask, string checkType)
    {
        Collider[] cols = Physics.OverlapBox(t.TransformPoint(b.position), b.size / 2f, b.CastOrientation(t), mask);
        if (cols.Length == 0) return;
        for (int i = 0; i < cols.Length; i++)
        {
            Debug.DrawLine(t.TransformPoint(b.position), cols[i].transform.position, Color.yellow, 2);
            Debug.DrawRay(t.TransformPoint(b.position), Vector3.up, Color.magenta, 2);
            Debug.LogFormat("{0} is detected in {1} check on layer {2}", cols[i].name, checkType, LayerMask.LayerToName(cols[i].gameObject.layer));
        }
    }
    public virtual bool CheckForContacts(Transform t, out bool stacked)
    {
        // Counting works like this. Every hit on a non-construct layer counts. A construct-layer
        // hit counts only if its tag contains "Contact". The result is contacts >= minContacts;
        // for example, with minContacts 2, one terrain hit plus one Contact-tagged wall passes.
        int contacts = 0;
        stacked = false;
        bool foundTerrain = false;
        if (contactVolumes != null && contactVolumes.Length > 0)
        {
            foreach (var cast in contactVolumes)
            {
                Collider[] hitInfo = Physics.OverlapBox(t.TransformPoint(cast.position), cast.size / 2f, cast.CastOrientation(t), validContacts);

                if (hitInfo == null || hitInfo.Length == 0)
                {
                    continue;
                }
                foreach (var hit in hitInfo)
                {
                    if ((constructLayers & (1 << hit.gameObject.layer)) != 0)
                    {
                        // Touching a Decoration-layer construct marks the placement as stacked. It
                        // fails at once if that decoration is already stacked or its settings do
                        // not allow stacking, and this early return skips the closestConstruct
                        // reset below. The hit's parent must have a PlaceableObject.
                        if (LayerMask.LayerToName(hit.gameObject.layer).Contains("Decoration"))
                        {
                            stacked = true;
                            var po = hit.transform.parent.GetComponent<PlaceableObject>();
                            if (po.stacked || !po.buildSettings.stackSurface)
                                return false;
                        }
                        if (hit.gameObject.tag.Contains("Contact"))
                        {
                            // Only the first counted contact sets the closest construct or
                            // placeable, and only before any terrain has been seen.
                            if (contactSetsClosestConstruct && contacts == 0 && !foundTerrain)
                            {
                                if (hit.transform.parent.GetComponent<Construct>())
                                {
                                    Construct.closestConstruct = hit.transform.parent.GetComponent<Construct>();
                                }
                                if (hit.transform.parent.GetComponent<PlaceableObject>())
                                {
                                    ConstructionPreviewer.closestPlaceble = hit.transform.parent.GetComponent<PlaceableObject>();
                                }
                            }
                            contacts++;
                        }
                    }
                    else
                    {
                        if (LayerMask.LayerToName(hit.gameObject.layer).Contains("Terrain"))
                        {
                            // For an object without fixed connections, terrain clears both closest
                            // references and stops later contacts from setting them during this
                            // call.
                            if (connections.Length == 0)
                            {
                                foundTerrain = true;
                                Construct.closestConstruct = null;
                                ConstructionPreviewer.closestPlaceble = null;
                            }
                        }
                        contacts++;
                    }
                }
            }
        }
        //If the closest construct is out of range set it to null so it can check next frame again.
        if (contactSetsClosestConstruct && contacts < minContacts)
        {
            Construct.closestConstruct = null;
        }
        if (contacts < minContacts)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Works like the first overload, with two differences. It records the name of each
    /// Contact-tagged construct hit. It also stops reading a volume's hits after the first such
    /// hit, so hits later in that volume's array are not counted.
    /// </summary>
    public virtual bool CheckForContacts(Transform t, out bool stacked, out List<string> overlapps)
    {
        int contacts = 0;
        stacked = false;
        bool foundTerrain = false;
        overlapps = new List<string>();
        if (contactVolumes != null && contactVolumes.Length > 0)
        {
            foreach (var cast in contactVolumes)
            {

                Collider[] hitInfo = Physics.OverlapBox(t.TransformPoint(cast.position), cast.size / 2f, cast.CastOrientation(t), validContacts);

                if (hitInfo == null || hitInfo.Length == 0)
                {
                    continue;
                }
                foreach (var hit in hitInfo)
                {
                    if ((constructLayers & (1 << hit.gameObject.layer)) != 0)
                    {
                        if (LayerMask.LayerToName(hit.gameObject.layer).Contains("Decoration"))
                        {
                            stacked = true;
                            var po = hit.transform.parent.GetComponent<PlaceableObject>();
                            if (po.stacked || !po.buildSettings.stackSurface)
                                return false;
                        }
                        if (hit.gameObject.tag.Contains("Contact"))
                        {
                            if (contactSetsClosestConstruct && contacts == 0 && !foundTerrain)
                            {
                                if (hit.transform.parent.GetComponent<Construct>())
                                {
                                    Construct.closestConstruct = hit.transform.parent.GetComponent<Construct>();
                                }
                                if (hit.transform.parent.GetComponent<PlaceableObject>())
                                {
                                    ConstructionPreviewer.closestPlaceble = hit.transform.parent.GetComponent<PlaceableObject>();
                                }
                            }
                            overlapps.Add(hit.name);
                            contacts++;
                            break;
                        }
                    }
                    else
                    {
                        if (LayerMask.LayerToName(hit.gameObject.layer).Contains("Terrain"))
                        {
                            if (connections.Length == 0)
                            {
                                foundTerrain = true;
                                Construct.closestConstruct = null;
                                ConstructionPreviewer.closestPlaceble = null;
                            }
                        }
                        contacts++;
                    }

                }
            }
        }
        //If the closest construct is out of range set it to null so it can check next frame again.
        if (contactSetsClosestConstruct && contacts < minContacts)
        {
            Construct.closestConstruct = null;
        }
        if (contacts < minContacts)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Collects the distinct PlaceableObjects under the contact volumes. A terrain-layer hit clears
    /// the list and stops that volume, but later volumes can still add objects; for example,
    /// terrain in volume 1 and a floor in volume 2 leave just the floor. contactVolumes must not be
    /// null here.
    /// </summary>
    public List<PlaceableObject> GetDependancies(Transform t)
    {
        List<PlaceableObject> dependancies = new List<PlaceableObject>();
        foreach (var cast in contactVolumes)
        {
            Collider[] hitInfo = Physics.OverlapBox(t.TransformPoint(cast.position), cast.size / 2f, cast.CastOrientation(t), validContacts);
            foreach (var hit in hitInfo)
            {
                if (LayerMask.LayerToName(hit.gameObject.layer).Contains("Terrain"))
                {
                    dependancies.Clear();
                    break;
                }
                PlaceableObject temp = SearchForParentMostObject(hit.gameObject);
                if (temp != null && !dependancies.Contains(temp))
                    dependancies.Add(temp);
            }
        }
        return dependancies;
    }
    /// <summary>
    /// A Terrain-tagged object yields null. While the parent's tag contains "Contact", the search
    /// moves up to the parent. The first object whose parent lacks that tag returns its own
    /// PlaceableObject, or null. Every object visited must have a parent.
    /// </summary>
    PlaceableObject SearchForParentMostObject(GameObject g)
    {
        if (g.tag == "Terrain")
        {
            return null;
        }
        if (g.transform.parent.gameObject.tag.Contains("Contact"))
        {
            return SearchForParentMostObject(g.transform.parent.gameObject);
        }
        else
        {
            if (!g.GetComponent<PlaceableObject>())
            {
                return null;
            }
            else
            {
                return g.GetComponent<PlaceableObject>();
            }
        }
    }
    /// <summary>
    /// Returns true at the first check volume that overlaps any collider on the construct layers,
    /// with no tag filtering. The OverlapBox pass only draws debug lines for the hits.
    /// </summary>
    public virtual bool IsSpaceOccupiedByConstruct(Transform t)
    {
        if (checkVolumes != null && checkVolumes.Length > 0)
        {
            foreach (var cast in checkVolumes)
            {
                Collider[] hitInfo = Physics.OverlapBox(t.TransformPoint(cast.position), cast.size / 2f, cast.CastOrientation(t), constructLayers);
                if (hitInfo.Length != 0)
                {
                    foreach (var item in hitInfo)
                    {
                        Debug.DrawLine(t.position, item.transform.position, Color.cyan, 1);
                    }
                }
                if (Physics.CheckBox(t.TransformPoint(cast.position), cast.size / 2f, cast.CastOrientation(t), constructLayers))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true when at least one active connection accepts the given construct type.
    /// </summary>
    public bool HasConnectionFor(ConstructType objectToPlace)
    {
        foreach (var c in connections)
        {
            if (c.IsCompatibleConnection(objectToPlace)&&c.active)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Takes the closest point from each active, compatible connection, then keeps the nearest one
    /// within snapDistance in world space. For example, with snapDistance 2, candidates at 1.5 and
    /// 0.8 give the 0.8 point, and a single candidate at 2.5 gives null.
    /// </summary>
    public FixedConnectionPoint FindClosestPointTo(Construct checker, Vector3 pos, ConstructType objectToPlace)
    {
        List<FixedConnectionPoint> connectionPoints = new List<FixedConnectionPoint>();
        foreach (var c in connections)
        {
            if (c.IsCompatibleConnection(objectToPlace) && c.active)
            {
                FixedConnectionPoint cp = c.FindClosestConnectionPoint(checker, pos);
                if (cp != null)
                {
                    connectionPoints.Add(cp);
                }
            }
        }
        FixedConnectionPoint chosenPoint = null;
        float bestDist = 0;

        foreach (var point in connectionPoints)
        {
            float dist = Vector3.Distance(checker.transform.TransformPoint(point.position), pos);
            if (dist <= snapDistance)
            {
                if (chosenPoint == null || dist < bestDist)
                {
                    chosenPoint = point;
                    bestDist = dist;
                }
            }
        }
        return chosenPoint;
    }

    /// <summary>
    /// Returns true when any point on an active connection has a matching showWhen.
    /// </summary>
    public bool HasConectionOfType(ConnectionShowType type)
    {
        foreach (var c in connections)
        {
            if (c.active)
            {
                foreach (var p in c.points)
                {
                    if (p.showWhen == type)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns every point on active, compatible connections whose showWhen matches, or an empty
    /// list when none do.
    /// </summary>
    public List<FixedConnectionPoint> GetConnectionsOfType(ConnectionShowType showType, ConstructType constructionType)
    {
        List<FixedConnectionPoint> connectionPoints = new List<FixedConnectionPoint>();
        foreach (var c in connections)
        {
            if (c.active)
            {
                foreach (var p in c.points)
                {
                    if (p.showWhen == showType && c.IsCompatibleConnection(constructionType))
                    {
                        connectionPoints.Add(p);
                    }
                }
            }
        }
        return connectionPoints;
    }
}
