/*
 * Base for building pieces that snap to one another. While a piece is placed, it raises events
 * that every placed construct answers. Each candidate offers its nearest connection point, and the
 * best one is kept in the static fields closestConstruct and closestConnectionPoint. Position,
 * rotation and CheckHeight then read from that winner. When a preview starts, the piece broadcasts
 * each active connection so that matching constructs ask the previewer to spawn build colliders.
 * Delete unsubscribes, drops connections and leaves the floor before destroying the object.
 */
using UnityEngine;

public abstract class Construct : PlaceableObject
{
    /// <summary>
    /// Fade levels shared by the fading code; OnRequestBuildPoint treats an occluder whose alpha
    /// equals invisibleValue as hidden.
    /// </summary>
    public static float invisibleValue = 1f;
    public static float opaqueValue    = 0f;
    public static float obstructedValue = 1f;
    public static float temporaryShowValue = 0.5f;

    //Layer Types
    public static ConstructType roofLayers = ConstructType.Ceiling | ConstructType.Roof | ConstructType.Roof_In | ConstructType.Roof_Out | ConstructType.Roof_Cap | ConstructType.Balcony | ConstructType.Hatch;
    public static ConstructType ceilingLayers = ConstructType.Ceiling | ConstructType.Hatch;
    /// <summary>
    /// Ceiling is part of the roof, ceiling and floor masks alike, so an &amp; test against any of
    /// these three matches a ceiling.
    /// </summary>
    public static ConstructType floorLayers = ConstructType.Foundation | ConstructType.Ceiling | ConstructType.FoundationSteps;
    public static ConstructType wallLayers = ConstructType.WALLS;
    public static ConstructType stairLayers = ConstructType.STAIRS;
    public static ConstructType railingLayers = ConstructType.Gate | ConstructType.Railing | ConstructType.HalfRail;

    [SerializeField]
    private Vector3 _positionAdjust = Vector3.zero;
    public Vector3 positionAdjust
    {
        get { return _positionAdjust; }
        protected set { _positionAdjust = value; }
    }

    public bool hasConnection = false;
    public bool debug = false;
    public MeshRenderer mesh;

    /// <summary>
    /// The best snap target so far for the object being placed, shared by all constructs.
    /// SetNewBestFixedPoint only replaces it with a strictly closer candidate, and this class never
    /// clears it.
    /// </summary>
    public static Construct closestConstruct;
    public static FixedConnectionPoint closestConnectionPoint;
    public static Construct currentPreviewConstruct;
    public static FixedConnectionPoint lastPoint;
    public static FixedConnectionPoint point;

    public Style curStyle {
        get {
            return currentStyle;
        }
        set {
            currentStyle = value;
        }
    }

    public Skin curSkin
    {
        get
        {
            return currentSkin; 
        }
        set
        {
            currentSkin = value;
        }
    }

    public LayerMask obstructions {
        get {
            return buildSettings.obstructions;
        }
    }

    public BoxCastInfo[] checkVolumes
    {
        get
        {
            return buildSettings.checkVolumes;
        }
    }

    public BoxCastInfo[] contactPoints {
        get {
            return buildSettings.contactVolumes;
        }
    }

    /// <summary>
    /// True when the two flag sets share at least one bit; None against anything gives false.
    /// </summary>
    public static bool CheckConstructCompatibilities(ConstructType t1, ConstructType t2)
    {
        return (t1 & t2) != ConstructType.None;
    }

    /// <summary>
    /// Door and Window are judged as Wall; every other type is returned unchanged.
    /// </summary>
    public static ConstructType CheckSimilarity(ConstructType type)
    {
        if(type == ConstructType.Door || type == ConstructType.Window)
        {
            type = ConstructType.Wall;
        }
        return type;
    }

    protected override void Awake()
    {
        base.Awake();
        mesh = GetComponent<MeshRenderer>();
    }

    protected override void OnBecameVisible()
    {
        // NPC-owned and preview pieces skip the base visibility handling.
        if(npcOwned || isPreviewObject){ return; }
        base.OnBecameVisible();
    }

    protected override void OnBecameInvisible()
    {
        if(npcOwned || isPreviewObject){ return; }
        base.OnBecameInvisible();
    }

    public override void HandleSubscriptions()
    {
        base.HandleSubscriptions();
        // Each live construct subscribes, so every raised request is answered by all placed
        // pieces; HandleUnsubscriptions must remove the same handlers.
        EventHandler.ConstructOverlap += AllowConstructOverlap;
        EventHandler.EndBuilding += OnEndBuilding;
        EventHandler.RequesBuildPoint += OnRequestBuildPoint;
        EventHandler.RequesClosestConstruct += OnRequestClosestConstruct;
        EventHandler.ContextualFadeAdjust += ContextualFadeAdjust;
    }

    public override void HandleUnsubscriptions()
    {
        base.HandleUnsubscriptions();
        // The base already removes EnterBuilding; removing an absent handler again is harmless for
        // C# events.
        EventHandler.EnterBuilding -= OnEnterBuilding;
        EventHandler.ConstructOverlap -= AllowConstructOverlap;
        EventHandler.EndBuilding -= OnEndBuilding;
        EventHandler.RequesBuildPoint -= OnRequestBuildPoint;
        EventHandler.RequesClosestConstruct -= OnRequestClosestConstruct;
        EventHandler.ContextualFadeAdjust -= ContextualFadeAdjust;
    }


    public override void StartPreview(Style style, Skin skin = null)
    {
        base.StartPreview(style, skin);
        // Collider requests go out before the overlap event is raised.
        PollForBuildColliders();
        EventHandler.OnConstructOverlap(this);
    }

    public override void OnBeginBuilding()
    {
        if(ConstructionPreviewer.previewTarget)
            CheckLayer(ConstructionPreviewer.previewTarget.buildSettings);
    }

    public override Vector3 DeterminePositionAtPoint(Vector3 pos)
    {
        // Raising the request lets every placed construct compete through OnRequestBuildPoint; a
        // winning point is converted to world space through its owner's transform, otherwise the
        // raw hit position is used.
        EventHandler.OnRequestBuildPoint(pos, this);
        if(closestConnectionPoint != null)
        {
            return closestConstruct.transform.TransformPoint(closestConnectionPoint.position);
        }

        return pos;
    }

    public override Vector3 DetermineRotation(ref int rotIndex)
    {
        Vector3 rot = Vector3.zero;

        if(closestConstruct && closestConnectionPoint != null)
        {
            // The index is wrapped into the point's rotation count and written back through ref;
            // with 4 rotations, 5 becomes 1 and -1 becomes 3.
            rotIndex = (int)Mathf.Repeat(rotIndex, closestConnectionPoint.rotations.Length);
            rot = closestConnectionPoint.rotations[rotIndex];
            // With relativeRotations the owner's euler angles are added, so the piece turns with
            // whatever it snaps to.
            rot = (closestConnectionPoint.relativeRotations) ?  closestConstruct.transform.eulerAngles + rot : rot;
        }
        else
        {
            // Free placement turns about the up axis in rotationStep increments.
            rot = Vector3.up * rotationStep * rotIndex;
        }
        return rot;
    }

    /// <summary>
    /// This function is used to determine whether the connection we are trying to make will have a valid building height
    /// </summary>
    /// <returns></returns>
    public override bool CheckHeight()
    {
        if(closestConstruct != null && closestConnectionPoint != null)
        {
            // floorAdd of 1 means the connection leads one floor up from the snap target.
            bool isIncreasing = closestConnectionPoint.floorAdd == 1;

            bool isAboveTopLayer = isIncreasing && closestConstruct.floorNum + 1 >= closestConstruct.building.floorManagers.Length;

            // && binds tighter than ||, so this reads as (not rising and on the last floor) or
            // (rising onto the last floor). With 4 floor managers, rising from floor 2 hits the
            // apex, which is allowed only with placeOnRoofLevel; rising from floor 3 is above the
            // top and refused.
            bool isApexLayer = !isIncreasing && closestConstruct.floorNum == closestConstruct.building.floorManagers.Length-1 || isIncreasing && closestConstruct.floorNum + 1 == closestConstruct.building.floorManagers.Length - 1;

            if(!isAboveTopLayer)
            {
                if(!isApexLayer || buildSettings.placeOnRoofLevel) return true;
            }

            return false;
        }

        return false;
    }

    private void OnRequestBuildPoint(Vector3 pos, Construct objectToPlace)
    {
        // Only constructs that the placed object can connect to take part.
        if(!objectToPlace.buildSettings.HasConnectionFor(constructType))
        {
            return;
        }
        
        bool isHidden = occluder && occluder.alpha == Construct.invisibleValue;
        bool isPlayerFloor = PlayerInfo.currentBuilding && Building.playerFloorLevel == floorNum;
        // True when this construct sits one floor above the player's floor level.
        bool isPlayerFloorBelow = PlayerInfo.currentBuilding && Building.playerFloorLevel + 1 == floorNum;
        bool isFirst = !PlayerInfo.currentBuilding && floorNum == 0;
        bool connectionIsCeiling = (objectToPlace.constructType & ConstructType.ALL_CEILINGS_ROOFS) != ConstructType.None;
        bool thisIsWall = (constructType & ConstructType.WALLS) != ConstructType.None;
        // A hidden piece still offers points to a ceiling or roof being placed when it is on the
        // ground floor with the player outside, on the player's floor or the one above, or is a
        // hidden wall.
        bool shouldCheck = connectionIsCeiling && (isFirst || isPlayerFloor || isPlayerFloorBelow  || (isHidden && thisIsWall));

        if (isHidden && !shouldCheck)
        {
            return;
        }

        FixedConnectionPoint point = objectToPlace.buildSettings.FindClosestPointTo(this, pos, constructType);

        SetNewBestFixedPoint(point, this, pos);
    }

    public void SetNewBestFixedPoint(FixedConnectionPoint buildPoint, Construct pointOwner, Vector3 targetPos)
    {
        // A null candidate never displaces the current best.
        if (buildPoint == null || pointOwner == null) return;
        if (closestConstruct == null || closestConnectionPoint == null)
        {
            closestConnectionPoint = buildPoint;
            closestConstruct = pointOwner;
            ConstructionPreviewer.closestPlaceble = pointOwner;
            return;
        }

        Vector3 pos = closestConstruct.transform.TransformPoint(closestConnectionPoint.position);
        Vector3 potentPos = pointOwner.transform.TransformPoint(buildPoint.position);
        // Distances are measured in world space from the target; with the current best 2 units
        // away, a candidate 1.5 away wins, and a tie keeps the current one.
        float start = Vector3.Distance(targetPos, pos);

        if (Vector3.Distance(targetPos, potentPos) < start)
        {
            closestConnectionPoint = buildPoint;
            closestConstruct = pointOwner;
            ConstructionPreviewer.closestPlaceble = pointOwner;
        }
    }

    private void OnRequestClosestConstruct(Vector3 pos)
    {
        // Pieces faded by the AboveOff source cannot be chosen.
        if(occluder && occluder.SourceContains(FadeSource.AboveOff)) { return;}

        if (closestConstruct == null)
        {
            closestConstruct = this;
            ConstructionPreviewer.closestPlaceble = this;
            return;
        }

        // Compares transform origins, not connection points, so this picks the nearest piece as a
        // whole.
        float start = Vector3.Distance(pos, closestConstruct.transform.position);

        if (Vector3.Distance(pos, transform.position) < start)
        {
            closestConstruct = this;
            ConstructionPreviewer.closestPlaceble = this;
        }
    }

    private void AllowConstructOverlap(Construct c)
    {
    }

    private void OnEndBuilding()
    {
        // Colliders are turned back on whenever building ends.
        EnableColliders(true);
    }

    public override void PollForBuildColliders()
    {
        //Loop through connection volumes
        foreach (FixedConstructConnection c in buildSettings.connections)
        {
            // Inactive connections raise no collider request.
            if (!c.active)
                continue;

            EventHandler.OnBuildColliderRequest(constructType, c.connectionType, c);
        }
    }

    public override void RequestBuildColliders(ConstructType requester, ConstructType match, FixedConstructConnection info)
    {
        
        bool layersWork = CheckConstructCompatibilities(constructType, match);
        bool spawnColliders = info.spawnColliders;
        
        bool isFoundation = (requester & (ConstructType.Foundation | ConstructType.Farm)) != ConstructType.None;
        bool isFoundationConnect = (constructType & (ConstructType.Foundation | ConstructType.Farm)) != ConstructType.None;
        bool firstFloor = floorNum == 0;
        // A foundation or farm requester always passes this check against another foundation or
        // farm; against any other piece, it needs floor 0 in a building that has no foundation
        // yet.
        if(isFoundation && !isFoundationConnect && (!firstFloor || building.HasAnyFoundation()))
            return;
            
        if (!layersWork || !spawnColliders)
            return;

        // Colliders spawn only when the types overlap and the connection allows it.
        ConstructionPreviewer.conPreviewer.SpawnColliderObjects(requester, this, info);
    }

    public override void Delete()
    {
        // NPC-owned pieces cannot be deleted.
        if(npcOwned){ return; }
        base.Delete();

        // Unsubscribing first stops the piece from answering placement requests during teardown.
        HandleUnsubscriptions();
        RemoveAllConnections();

        if(building != null)
        {
            building.RemoveFromFloor(floorNum, this);
        }
        EnableColliders(false);
        Destroy(gameObject);
    }
    
    private void OnDrawGizmos()
    {

    }
}
