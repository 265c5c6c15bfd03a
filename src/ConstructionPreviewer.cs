/*
 * Runs the placement preview for buildable pieces. ActivatePreview clones the chosen prefab into
 * the static previewTarget and picks the fence ghost or the standard ghost. MovePreview then
 * raycasts from the mouse, snaps to BuildingHelper colliders or asks the target for a position,
 * rotation and validity, and stores the result in canBuild. PlaceBuilding copies the target at the
 * ghost's pose, charges its cost and joins it to a building, then restarts the preview for the
 * next piece. Static fields shared with other classes, such as previewTarget,
 * contextualLevelHeight and the closest-target references, are cleared on leaving the Building
 * state or on CancelBuild.
 */
using System.Collections.Generic;
using UnityEngine;
using Stem;
using Sirenix.OdinInspector;


public class ConstructionPreviewer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake together with conPreviewer; both refer to the most recently woken
    /// ConstructionPreviewer.
    /// </summary>
    public static ConstructionPreviewer instance;

    /// <summary>
    /// The ghost in use for the current target. ActivatePreview sets it to fenceGhost or
    /// standardpreviewGhost, and MovePreview moves and tints it.
    /// </summary>
    public PlaceablePreviewObject previewGhost;
    public PlaceablePreviewObject standardpreviewGhost;
    public PlaceablePreviewFence fenceGhost;
    [Tooltip("Element 0 is the material to use if the position is valid, 1 is if invalid")]
    public Material[] buildStatus = new Material[2];
    [Header("Build Settings")]
    public bool canBuild;
    protected bool canPlace;
    [SerializeField]
    protected int targetRotation;
    public SpriteRenderer buildArrow;
    [SerializeField]
    Color valid;
    [SerializeField]
    Color invalid;

    /// <summary>
    /// Each pool takes its ConstructType flags from its prefab. Spawn and state calls pick pools
    /// with a bitwise AND against the requested type.
    /// </summary>
    public ColliderObjectPool[] colliderPools;

    protected Style style;
    protected Vector3 buildPos = Vector3.zero;
    protected Quaternion buildRot = Quaternion.identity;

    [Header("Raycasting for building")]
    public LayerMask buildMask;
    protected Ray ray;
    protected RaycastHit hit;

    /// <summary>
    /// Floor level, counted from 0, used for contextual fading and read by Ceiling when it
    /// re-enables during building. It is clamped to 0 up to the player's floor plus one inside a
    /// building, or 0 up to 4 outside.
    /// </summary>
    static public int contextualLevelHeight = 0;
    static public Dictionary<Vector3, BuildCollider> buildColliders = new Dictionary<Vector3, BuildCollider>();

    public static PlaceableObject closestTarget;
    public static PlaceableObject previewTarget;
    /// <summary>
    /// Placeable whose building receives a decoration when no closest construct was found. It is
    /// cleared when a preview starts, after each placement and on cancel.
    /// </summary>
    public static PlaceableObject closestPlaceble;

    /// <summary>
    /// Reads Construct.closestConstruct. MovePreview resets it on every hit, and only
    /// SnapToBuildCollider fills it again.
    /// </summary>
    public static Construct closestConstruct { get { return Construct.closestConstruct; } }
    public Construct buildOn;
    public Construct target;
    public Decoration decoration;
    public static bool buildMultiple = false;
    private bool grabLock = true;
    private bool checkForContextualPoints;

    /// <summary>
    /// Raised with the ghost's position at the end of every MovePreview call, on a hit or a miss.
    /// </summary>
    public static event EventHandler.PositionRequestHandler MovePreviewObject;

    public static ConstructionPreviewer conPreviewer = null;

    private bool editorPaused;

    public int lockSpawns = 0;

    /// <summary>
    /// Subcribe to the StateChange event
    /// </summary>
    private void OnEnable()
    {
        // The subscription exists only while the object is enabled, so state changes are handled
        // only while a preview is shown.
        EventHandler.StateChange += ToggleBuilding;
    }

    /// <summary>
    /// Unsubscribe from the StateChange event
    /// </summary>
    private void OnDisable()
    {
        EventHandler.StateChange -= ToggleBuilding;
    }

    protected virtual void Awake()
    {
        conPreviewer = this;
        // The previewer starts hidden and ActivatePreview turns it on, so Update only runs while a
        // preview is active.
        gameObject.SetActive(false);
        instance = this;

    }
    /// <summary>
    /// Replaces any current preview with a new instance of p. It ends the previous session, clears
    /// the shared snap state and the build collider lookup, applies the style and its skin, sets
    /// the contextual level, and raises OnBeginBuilding before StartPreview.
    /// </summary>
    public virtual void ActivatePreview(PlaceableObject p, Style style, Skin skin = null)
    {

        Construct.closestConstruct = null;
        closestPlaceble = null;

        // Raised before OnBeginBuilding below, so listeners see the old session end before the new
        // one begins.
        EventHandler.OnEndBuilding();
        gameObject.SetActive(true);

        grabLock = true;

        // Starting each preview with an empty lookup keeps entries from the previous target out of
        // the new session.
        buildColliders.Clear();

        //if previewTarget exists, delete it
        if (previewTarget)
            Destroy(previewTarget.gameObject);

        //store the scriptable object to spawn here
        previewTarget = Instantiate(p);
        // PlaceBuilding copies this name onto each placed piece, so placed pieces carry the
        // prefab's name and not the "(Clone)" suffix Instantiate adds.
        previewTarget.gameObject.name = p.gameObject.name;
        previewTarget.currentStyle = style;
        previewTarget.currentSkin = style.GetSkin();

        // Reads previewTarget's build settings, so it must run after the instance is created.
        InitialContextual();

        targetRotation = 0;
        EventHandler.OnBeginBuilding();

        previewTarget.StartPreview(style);

        // Fence targets are recognised by name and use the fence ghost, which is not built from
        // the target. Every other target gets a ghost created from the new instance.
        if (previewTarget.name.Contains("Fence"))
        {
            previewGhost = fenceGhost;
            fenceGhost.gameObject.SetActive(true);
            standardpreviewGhost.gameObject.SetActive(false);

        }
        else
        {
            fenceGhost.gameObject.SetActive(false);
            standardpreviewGhost.gameObject.SetActive(true);

            previewGhost = standardpreviewGhost;
           previewGhost.CreateGhostObject(previewTarget);
        }


        //set ghost's material to invalid
        previewGhost.SetValidity(false);


        //update preview
        MovePreview();
    }
    /// <summary>
    /// For each pool whose type overlaps colliderType, places or reuses one helper collider per
    /// point of an active connection. Each collider sits at the point's world detection position
    /// and is given floor construct.floorNum + floorAdd before it is matched and validated against
    /// the construct and the preview target.
    /// </summary>
    public void SpawnColliderObjects(ConstructType colliderType, Construct construct, FixedConstructConnection connection)
    {
        if (!connection.active) return;
        foreach(ColliderObjectPool pool in colliderPools)
        {
            // Any shared flag is enough, so one call can fill several pools.
            if((pool.type & colliderType) != 0)
            {
                foreach(FixedConnectionPoint point in connection.points)
                {
                    // detectionPos is local to the construct, and the world position is the pool
                    // key. Two constructs with a point at the same world spot therefore share one
                    // collider.
                    Vector3 pos = construct.transform.TransformPoint(point.detectionPos);
                    // Points marked ShowWhenPlayerIsAbove are skipped when they lie higher than
                    // the player.
                    if (point.showWhen == ConnectionShowType.ShowWhenPlayerIsAbove && pos.y > PlayerInfo.player.transform.position.y) continue;
                    var c = pool.GetColliderAtPoint(pos);
                    // Example: a construct on floor 1 with a point whose floorAdd is 1 gives a
                    // collider on floor 2.
                    c.floorLevel = construct.floorNum + point.floorAdd;
                    c.MatchConnectPoint(construct, point);
                    c.CheckValidity(construct, construct.debug);

                    if (c != null)
                    {
                        c.ValidateContacts( previewTarget.GetComponent<Construct>(), point);
                    }
                }


            }
        }
    }

    // Update is called once per frame
    protected virtual void Update()
    {

        // The preview is recomputed only on frames where the mouse moved. Rotation and height
        // changes call MovePreview directly.
        if (Cursor_Manager.Instance.currentMouse.delta.ReadValue() != Vector2.zero)
            if (previewTarget)
                MovePreview();


    }
    /// <summary>
    /// Casts a ray up to 100 units from the mouse against buildMask plus the target's extra layers.
    /// On a hit it positions, rotates and validates the ghost, then updates the arrow and raises
    /// MovePreviewObject.
    /// </summary>
    public virtual void MovePreview()
    {
        //create a ray cast and set it to the mouses cursor position in game
        ray = Camera.main.ScreenPointToRay(Cursor_Manager.Instance.currentMouse.position.ReadValue());
        if (Physics.Raycast(ray, out hit, 100, buildMask | (int)previewTarget.buildSettings.additionalBuildRayInteract))
        {

            // Cleared on every hit so that a snap from an earlier frame does not carry over to
            // PlaceBuilding.
            Construct.closestConstruct = null;
            Construct.closestConnectionPoint = null;

            // A helper collider hit snaps the ghost to that collider's connection point. Any other
            // surface lets the target choose its position from the hit point.
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("BuildingHelper"))
            {
                previewGhost.transform.position = SnapToBuildCollider(hit.collider);

            }
            else
            {

                previewGhost.transform.position = previewTarget.DeterminePositionAtPoint(hit.point);

            }

            // Rotation is set after position, and DetermineRotation can rewrite targetRotation
            // through the ref.
            previewGhost.transform.eulerAngles = previewTarget.DetermineRotation(ref targetRotation);
            if (!previewTarget) return;
            if (previewTarget.name.Contains("Fence"))
            {
                // The fence is adjusted first and then validated through its build setting reader,
                // not through the ghost's transform.
                fenceGhost.fence.AdjustFence();

                canBuild = previewTarget.ValidatePlacement(fenceGhost.fence.buildSettingReaderObject);



                previewGhost.SetValidity(canBuild);
            }
            else
            {

                canBuild = previewTarget.ValidatePlacement(previewGhost.transform);


                previewGhost.SetValidity(canBuild);





            }


        }
        else
        {

            // On a miss the ghost keeps its last pose, and the arrow below turns to the invalid
            // colour.
            canBuild = false;

        }

        if (buildArrow)
        {

            // pointerOffset is in the ghost's local space, and pointerRotation is added to the
            // ghost's Euler angles.
            buildArrow.transform.position = previewGhost.transform.TransformPoint(previewTarget.buildSettings.pointerOffset);
            buildArrow.transform.rotation = Quaternion.Euler(previewGhost.transform.eulerAngles + previewTarget.buildSettings.pointerRotation);
            buildArrow.color = canBuild ? valid : invalid;
        }
        OnMovePreviewObject(previewGhost.transform.position);
    }

    /// <summary>
    /// Finds the BuildCollider on the hit collider or one of its parents and records its construct
    /// and point as the closest ones for PlaceBuilding. Returns that point's position transformed
    /// from the construct's local space to world space.
    /// </summary>
    private Vector3 SnapToBuildCollider(Collider col)
    {
        BuildCollider closestCollider = col.GetComponentInParent<BuildCollider>();
        Construct.closestConstruct = closestCollider.construct;
        Construct.closestConnectionPoint = closestCollider.point;

        return Construct.closestConstruct.transform.TransformPoint(Construct.closestConnectionPoint.position);

    }

    /// <summary>
    /// Only targets with a contextual connection take part. Ceilings and roofs start one level
    /// above the player when the player is inside a building; other targets start at the player's
    /// level. Example: inside on floor 2 with a roof gives 2 + 1 = 3, within the cap of 3. Outside
    /// a building the cap is 4.
    /// </summary>
    private void InitialContextual()
    {
        checkForContextualPoints = previewTarget.buildSettings.HasConectionOfType(ConnectionShowType.Contextual);

        if (!checkForContextualPoints) return;

        bool playerInside = PlayerInfo.currentBuilding != null;

        Construct cons = previewTarget.GetComponent<Construct>() ? previewTarget.GetComponent<Construct>() : null;
        contextualLevelHeight = 0;
        if (cons)
        {
            if ((cons.constructType & ConstructType.ALL_CEILINGS_ROOFS) != 0)
            {
                contextualLevelHeight = playerInside ? 1 : 0;
            }
        }

        int maxLevel = PlayerInfo.currentBuilding ? Building.playerFloorLevel + 1 : 4;
        contextualLevelHeight = Mathf.Clamp(Building.playerFloorLevel + contextualLevelHeight, 0, maxLevel);

        EventHandler.OnContextualFadeAdjust(contextualLevelHeight);
    }

    /// <summary>
    /// Steps the contextual level by one in the sign of dir, whatever its size, and clamps it to
    /// the same range as InitialContextual. Listeners are told only when the target is a Construct.
    /// Example: at level 4 outside a building, dir 1 leaves it at 4.
    /// </summary>
    private void ChangeContextualBuildLevel(float dir)
    {
        if (dir == 0) return;
        if (!checkForContextualPoints) return;
        Debug.Log("ChangeCOntextLevel");
        contextualLevelHeight += dir > 0 ? 1 : -1;
        int maxLevel = PlayerInfo.currentBuilding ? Building.playerFloorLevel + 1 : 4;

        contextualLevelHeight = Mathf.Clamp(contextualLevelHeight, 0, maxLevel);
        Construct construct = previewTarget.GetComponent<Construct>() ? previewTarget.GetComponent<Construct>() : null;
        if (construct)
        {
            EventHandler.OnContextualFadeAdjust(contextualLevelHeight);
        }
    }

    /// <summary>
    /// Copies the preview at the ghost's pose, charges its cost and joins it to a building.
    /// Constructs join the closest construct's building or start a new one. Decorations go to the
    /// closest construct first, then the closest placeable, and otherwise start a new building.
    /// </summary>
    public virtual void PlaceBuilding()
    {


        if (canBuild)
        {
            PlaceableObject placeableObj = Instantiate(previewTarget, previewGhost.transform.position, previewGhost.transform.rotation);
            placeableObj.name = previewTarget.name;
            
            //take materials
            Player_ResourceManager.Instance.PurchasePlaceableObject(placeableObj);
            

            //modify render mode once the build is committed
            if (placeableObj is Construct)
            {
                if (!closestConstruct)
                {
                    BuildingManager.MakeNewBuilding(placeableObj as Construct);
                }
                else
                {
                    closestConstruct.building.AddToFloor(closestConstruct, placeableObj as Construct);
                }
            }
            else if (placeableObj is Decoration)
            {
                if (!closestConstruct && !closestPlaceble)
                {
                    BuildingManager.MakeNewBuilding(placeableObj as Decoration);
                }
                else if (closestConstruct)
                {
                    closestConstruct.building.AddtoFloor(closestConstruct, placeableObj as Decoration);
                }
                else if (closestPlaceble)
                {
                    closestPlaceble.building.AddDecorationToFloor(closestPlaceble.floorNum, placeableObj as Decoration);
                }

            }
            // The placed copy is made from the preview instance, so it is switched to normal
            // building behaviour here by subscribing it and calling OnBeginBuilding.
            placeableObj.HandleSubscriptions();
            placeableObj.OnBeginBuilding();
            // The same previewTarget stays in use, so it is put back into preview with its style,
            // and MovePreview validates it again at the current cursor.
            previewTarget.StartPreview(previewTarget.currentStyle);
            EventHandler.OnBeginBuilding();


            this.MovePreview();
            EventHandler.OnBuildingPlaced();

            closestPlaceble = null;
            // Fence previews go back to rotation 0 after each placement.
            if (previewTarget.name.Contains("Fence"))
            {
                targetRotation = 0;
                previewTarget.DetermineRotation(ref targetRotation);
            }

            // Cleared after MovePreview so that a further placement without moving the mouse does
            // not reuse the old snap.
            Construct.closestConstruct = null;
        }
    }

    public void ReleaseGrabLock()
    {
        grabLock = false;
    }

    private bool CanBePlacedOnTarget(Collider c)
    {
        int layerVar = c.gameObject.layer;
        int layerValue = 1 << layerVar;

        if ((buildMask.value & layerValue) != 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Toggles building based teh newState
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    void ToggleBuilding(States from, States to)
    {
        // Moving to any state other than Building removes the preview: the target instance is
        // destroyed, the previewer is hidden and the shared snap state is cleared. Entering
        // Building does nothing here; ActivatePreview starts previews.
        if (to != States.Building)
        {
            //make sure cannot build
            this.canBuild = false;
            target = null;
            decoration = null;

            //destroy the target and make it null
            if (previewTarget)
                Destroy(previewTarget.gameObject);
            previewTarget = null;
            // Deactivating runs OnDisable, which removes this handler from StateChange.
            gameObject.SetActive(false);

            EventHandler.OnEndBuilding();

            Construct.closestConnectionPoint = null;
            Construct.closestConstruct = null;
        }
    }

    /// <summary>
    /// Also destroys the held decoration and clears closestPlaceble. With hardExit, the session end
    /// is raised and the player is sent to Grounded; otherwise only the preview is removed.
    /// </summary>
    public void CancelBuild(bool hardExit = true)
    {
        this.canBuild = false;
        target = null;

        if (decoration)
        {
            Destroy(decoration.gameObject);
        }

        if (previewTarget)
        {
            Destroy(previewTarget.gameObject);
        }
        this.gameObject.SetActive(false);
       
        if (hardExit)
        {
            EventHandler.OnEndBuilding();
            Singleton<Player>.Instance.ChangeState(States.Grounded);
        }
        Construct.closestConnectionPoint = null;
        Construct.closestConstruct = null;
        closestPlaceble = null;

    }

    /// <summary>
    /// Shows or hides the helper collider keyed at positionKey in each pool matching type, without
    /// creating one. Colliders whose showType is ALWAYS_ON stay active whatever the state. The
    /// method returns as soon as a matching pool has no collider at that key, so later pools are
    /// not visited.
    /// </summary>
    public void SetColliderState(ConstructType type, Vector3 positionKey, bool state)
    {
        foreach (ColliderObjectPool pool in colliderPools)
        {
            if ((pool.type & type) != 0)
            {
                BuildCollider collider = pool.GetColliderAtPoint(positionKey, false);
                if (collider == null) return;
                collider.gameObject.SetActive(collider.showType == ConnectionShowType.ALWAYS_ON ? true : state);
            }
        }
    }
    /// <summary>
    /// Removes the entry from every pool whose prefab type equals b.type exactly. The lookup uses
    /// b's current position, so the entry is found only if the collider still sits at its key. The
    /// object itself is not destroyed.
    /// </summary>
    public void RemoveColliderFromPool(BuildCollider b)
    {
        foreach (ColliderObjectPool pool in colliderPools)
        {
            if (pool.prefab.type != b.type) continue;
            if (pool.pool.ContainsKey(b.transform.position))
            {
                pool.pool.Remove(b.transform.position);
            }
        }
    }

    protected virtual void OnDrawGizmos()
    {
        // Marks the last raycast hit point in the editor Scene view.
        Gizmos.color = Color.magenta;
        if (hit.collider != null)
        {
            Gizmos.DrawSphere(hit.point, .25f);
        }
    }

    /// <summary>
    /// Rotate the target.
    /// </summary>
    /// <param name="dir">1 = right, -1 = left</param>
    public void RotatePreviewObject(int dir)
    {
        // Steps the counter by dir and lets DetermineRotation process it through the ref before
        // the ghost is moved to show the new angle.
        targetRotation += dir;

        previewTarget.DetermineRotation(ref targetRotation);
        this.MovePreview();
    }

    /// <summary>
    /// Adjust target height to fit the terrain.
    /// </summary>
    /// <param name="i"> 1/-1 to raise or lower the target object.</param>
    public void ChangePreviewHeight(float i)
    {
        // Only targets whose name contains "Foundation" can be raised or lowered. The same input
        // also steps the contextual fade level.
        if (previewTarget.name.Contains("Foundation"))
        {
            previewTarget.HandlePlacementAdjustments(i);
            ChangeContextualBuildLevel(i);
            this.MovePreview();
        }

    }

    private void WriteToDebugger()
    {
        CustomDebugger.WriteToDebugger(  "--- Previewer Info ---"+"\n" +
            string.Format("Contextual Level = {0}", contextualLevelHeight) +"\n");
    }

    public static void OnMovePreviewObject(Vector3 pos)
    {
        // Static so that other code can raise MovePreviewObject; nothing happens when there are no
        // subscribers.
        MovePreviewObject?.Invoke(pos);
    }
}
