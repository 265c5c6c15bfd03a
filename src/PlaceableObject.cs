/*
 * Base behaviour for objects a player places in a building: it tracks the owning building, floor,
 * style and skin, and keeps a child PlaceableMesh that is rebuilt from the current skin's prefab
 * whenever the style or skin changes. Awake caches the mesh object and occluders, Start resolves
 * the building from the grandparent transform and turns interaction off for NPC-owned buildings,
 * and visibility callbacks add or remove handlers on the global EventHandler events. Placement
 * runs through ValidatePlacement, then PlaceDown, which re-applies the style, swaps the mesh and
 * sets up the occluder. The two CheckLayer overloads move the object's colliders between normal
 * and "Ignore" layers and set tags from the occluder's fade state or from the active
 * BuildSettings. PlaceablePreviewFence re-aligns a fence preview every frame and tints its
 * renderers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Stem;

/// <summary>
/// Subclasses must supply GetConstructType, DeterminePositionAtPoint and DetermineRotation; the
/// rest can be overridden as needed.
/// </summary>
public abstract class PlaceableObject : MonoBehaviour
{
    public bool useMeshReplacement = true;
    public bool debugFadeStuff;
    public Mesh cubeMesh;
    public int rotationStep = 90;
    [SerializeField]
    protected BuildSettings _buildSettings;
    [SerializeField]
    protected Building _building;
    [SerializeField]
    protected int _floorNum;
    [SerializeField] //indicates that the bottom of the object should shift to start at new floor
    protected bool _addFloor;
    [SerializeField] //indicates this object should not record as an available surface
    private bool ignoreBuildRay;
    [SerializeField]
    protected StyleLibrary _styleLibrary; //style holder
    [SerializeField]
    protected Style _currentStyle; //style that is on
    [SerializeField]
    protected Skin _currentSkin; //current skin that is loaded in
    [SerializeField]
    public PlaceableMesh meshObject; //main mesh object that represents this object
    [SerializeField]
    protected bool isPreviewObject; //indicates that this is a preview object
    [SerializeField]
    protected Collider[] occlusionColliders; //collider array of components that can occlude the player
    [SerializeField]
    protected Collider[] colliders; //collider array of main object components
    [SerializeField]
    protected MeshRenderer[] _meshRenderers; //meshrenderer array of main mesh object
    [SerializeField]
    protected MeshFilter[] _meshFilters; // mesh filter array of main mesh object
    [SerializeField]
    protected Occluder  parentOccluder; //used to determine if occlusion should occur
    [SerializeField]
    private List<PlaceableObject> dependencies = new List<PlaceableObject>(); //this object's dependencies
    [SerializeField]
    private List<PlaceableObject> dependants = new List<PlaceableObject>(); //this object's dependants
    /// <summary>
    /// ValidatePlacement fails while the cursor is over any layer in this mask.
    /// </summary>
    public static LayerMask mouseOverBlockers = StringDefinitions.UI_LAYER;

    public InteractableObject iObj;
    /// <summary>
    /// Filled by RecordLayer in Awake; CheckLayer puts this layer back on the interactable's
    /// collider whenever that collider is not being moved to an Ignore layer.
    /// </summary>
    public int iObjLayer;

    //destruction
    public AudioClip destroyClip;
    [SoundID]
    public ID destroySound;

    /// <summary>
    /// Written only through the out parameter of CheckForContacts in ValidatePlacement, and only
    /// when minContacts is above zero; otherwise it keeps its last value.
    /// </summary>
    public bool stacked;
    public Material[] cachedMats;
    public bool inEditMode;

    /// <summary>
    /// An object with no building counts as NPC-owned, so SetStyle, SetSkin, SetStyle(bool) and
    /// CheckBuildCompatibility all return early for it.
    /// </summary>
    public bool npcOwned
    { get { return (!building) ? true : building.npcOwned; } }

    //property to access buildsettings
    public BuildSettings buildSettings
    { get { return _buildSettings; } }

    //property to access the style library
    public StyleLibrary styleLibrary
    { get { return _styleLibrary; } }

    //property to access the current style
    public Style currentStyle
    { 
        get { return _currentStyle; }
        set { _currentStyle = value; }
    }

    public Skin currentSkin
    {
        get { return _currentSkin; }
        set { _currentSkin = value; }
    }

    //property to access building 
    public Building building
    { 
        get { return _building; }
        set {_building = value;}
    }

    //property to access floornum
    public int floorNum
    { 
        get { return _floorNum; }
        set { _floorNum = value; }
    }

    /// <summary>
    /// Needs building to be set and floorNum to be a valid index into floorManagers.
    /// </summary>
    public Floor floor
    { get { return building.floorManagers[floorNum]; } }

    //property to access mesh renderers
    public MeshRenderer[] meshRenderers
    {
        // Reads from the mesh object rather than the serialized _meshRenderers field, so it
        // follows every mesh swap; it requires meshObject to be non-null.
        get { return meshObject.renderers; }
        protected set { meshObject.renderers = value; }
    }

    //property to access meshFilters
    public MeshFilter[] meshFilters
    {
        get { return _meshFilters; }
        protected set { _meshFilters = value; }
    }

    public Occluder occluder
    {
        // The occluder belongs to the mesh object, so it changes with each SwapMeshObject; with no
        // mesh object it reads as null and writes are dropped.
        get { return meshObject != null ? meshObject.occluder : null; }
        set { if (meshObject != null) meshObject.occluder = value; }
    }

    public ContextualPartManager contextualManager
    { get { return !meshObject ? null : meshObject.contextualManager; } }

    //property to access the build type
    public ConstructType constructType
    { get { return GetConstructType();} }

	//This is used to initialize class members
	protected virtual void Awake()
    {
        // Runs first so the interactable's starting layer is stored before CheckLayer can change
        // it.
        RecordLayer();

        //occluder SetUp
        if (GetComponent<Occluder>())
        {
            // An Occluder on the root object is kept separately as parentOccluder; Fade drives
            // both it and the mesh's occluder.
            parentOccluder = GetComponent<Occluder>();
            parentOccluder.pO = this;
            parentOccluder.SetUp();
        }

        //fetch mesh object
        if (GetComponentInChildren<PlaceableMesh>())
        {
            // Unity's GetComponentInChildren also checks this GameObject itself before its
            // children.
            meshObject = GetComponentInChildren<PlaceableMesh>();
            meshObject.SetUp(); 
        }

        // If the mesh object has no occluder, the first Occluder found on this object or its
        // children is stored on the mesh object through the occluder setter.
        if(occluder || GetComponentInChildren<Occluder>())
        {
            occluder = occluder ? occluder : GetComponentInChildren<Occluder>();
            occluder.pO = this;
        }

        if(iObj && meshObject)
        {
            // The interactable uses the mesh object's interaction colliders; SetStyle repeats this
            // after each mesh swap.
            iObj.interactionColliders = meshObject.interactionColliders;
        }
        
    }

    protected void RecordLayer()
    {
        if (iObj)
            iObjLayer = iObj.gameObject.layer;
        
    }

	//This is used to initialize external class references
	protected virtual void Start()
    {
        //make sure building is defined (script should be on scene object until repurposed as a BuildingItem spawned at runtime)
        if (building == null)
        {
            // Expects the object to sit under a container whose parent holds the Building;
            // otherwise building stays null and npcOwned reports true.
            building = transform.parent && transform.parent.parent ? transform.parent.parent.GetComponent<Building>() : null;
        }

        if (meshObject)
        {
            foreach (InteractableObject subIobj in meshObject.subInteractors)
            {
                // In NPC-owned buildings sub-interactors are forced off unless each one opts in
                // with allowInteractionIfNPC.
                subIobj.forceOff = npcOwned && !subIobj.allowInteractionIfNPC;
            }
        }

        //adjust inspection script on startup based on ownership
        if(meshObject)
        {
            if (iObj)
            {
                // The main interactable is switched off and disabled outright for NPC ownership,
                // with no per-object opt-in.
                iObj.forceOff = npcOwned;
                iObj.enabled = !npcOwned;
            }

            if(building && building.npcOwned)
            {
                // Whole collider GameObjects are deactivated, not just the Collider components.
                foreach (Collider c in meshObject.interactionColliders)
                {
                    c.gameObject.SetActive(false);
                }

            }
        }
    }
    
    //This is used to subscribe to events when the mesh is visible
    protected virtual void OnBecameVisible()
    {
        // NPC-owned and preview objects never add handlers; OnBecameInvisible and OnDisable still
        // remove them, so a disabled object stops receiving events.
        if (npcOwned || isPreviewObject)
            return;
       
        HandleSubscriptions();
    }

    //This is used to un-subscribe to events when the mesh is not visible
    protected virtual void OnBecameInvisible()
    {
        HandleUnsubscriptions();
    }

    protected void OnDisable()
    {
        HandleUnsubscriptions();
    }

    //This is used to Get all critical information of a given placable object
    public override string ToString()
    {
        // Gives e.g. "Placeable Object: Wall [Style: Stone | Skin: Plain] - Floor 2"; currentStyle
        // and currentSkin must both be set.
        return string.Format("Placeable Object: {0} [Style: {1} | Skin: {2}] - Floor {3}" , this.name, currentStyle.name, currentSkin.name, floorNum);
    }

    //returns the type of buildlcass this is
    public abstract ConstructType GetConstructType();
    
    //creates a preview of this object
    public virtual void StartPreview(Style style, Skin skin = null) { }

    public virtual MeshRenderer[] GetPreviewMeshes()
    {
        // The default preview renderers come from the skin's prefab asset, not from the
        // instantiated mesh object.
        return currentSkin.prefab.renderers;
    }

    //this is used to determine the position a object should be at given a point in world space
    public abstract Vector3 DeterminePositionAtPoint(Vector3 pos);

    /// <summary>
    /// Passing rotIndex by ref lets an implementation update the caller's rotation index along with
    /// returning the rotation.
    /// </summary>
    public abstract Vector3 DetermineRotation(ref int rotIndex);

    //is the object able to collide with points and terrain 
    protected void EnableColliders(bool b)
    {
        // Root colliders are switched first, then the mesh object's colliders; the colliders array
        // must not be null.
        foreach(Collider c in colliders)
        {
            c.enabled = b;
        }

        if (meshObject)
        {
            foreach (Collider c in meshObject.colliders)
            {
                c.enabled = b;
            }
        }
    }

    //mtehod used to check if a given construct type can build on or adjacent to a given construct type
    public virtual bool CheckBuildCompatibility(Construct target)
    {
        if (npcOwned)
            return false;


        // ConstructType is used as bit flags: a connection matches when it is active and shares
        // any bit with the target, e.g. target 0b0100 with connection 0b0110 gives 0b0100, which
        // is nonzero, so placement is allowed.
        foreach (FixedConstructConnection i in buildSettings.connections)
        {
            //if this construct can accept the the object
            if ((target.constructType & i.connectionType) != 0 && i.active)
            {
                return true;
            }
        }

        return false;
    }

    public virtual bool ValidatePlacement(Transform t)
    {
        // Every check is evaluated up front with no short-circuit, so CheckForContacts still
        // updates stacked even when an earlier check already fails.
        bool canPurchase = Player_ResourceManager.Instance.CanPurchaseStyle(currentStyle);
        bool inInteractiveElement = Cursor_Manager.CursorIsBlocked(mouseOverBlockers);

        bool onTerrain = buildSettings.CheckForTerrainObstruction(t);
        bool isOverlappingOtherBuilding = buildSettings.OverlappingOtherBuilding(t, Construct.closestConstruct);
        bool hasObsctructions = buildSettings.CheckForObstructions(t);
        // With minContacts at 0 the contact test counts as passed and stacked is left unchanged.
        bool hasContacts = buildSettings.minContacts > 0 ? buildSettings.CheckForContacts(t, out stacked) : true;
        bool withinSnapRange = CheckHeight();
        bool hasConnection = HasConnection();

        return canPurchase && !inInteractiveElement && !onTerrain && !isOverlappingOtherBuilding && !hasObsctructions && hasContacts && withinSnapRange && hasConnection;
    }

    public virtual bool CheckHeight()
    {
        return true;
    }

    public bool HasConnection()
    {
        // Only Construct subclasses whose settings require contact need a snap point; any other
        // subclass passes.
        if (!buildSettings.requiresContact)
            return true;

        if ((this as Construct) == null)
            return true;

        return Construct.closestConnectionPoint != null;
    }

    public virtual void HandlePlacementAdjustments(float height = 0, float yRot = 0) { }

    /// <summary>
    /// Colliders are enabled and the style is applied, which swaps in a new mesh object, before
    /// effects play and the occluder is set up, so the occluder setup uses the new mesh.
    /// </summary>
    public virtual void PlaceDown( Style s, bool playEffects = true)
    {
        if (iObj)
            iObj.forceOff = npcOwned && !iObj.allowInteractionIfNPC;
        
        EnableColliders(true);
        // Passes the current style with no skin, so SetSkin asks that style for a skin with
        // GetSkin(null) and rebuilds the mesh.
        SetStyle(currentStyle);
        isPreviewObject = false;

        if (playEffects)
        {
            //Play placement effect
            if (currentStyle.placementEffect != null)
            {
                Instantiate(currentStyle.placementEffect, transform.position, Quaternion.identity);
            }

            PlaceSound();
        }

        if (occluder)
        {
            occluder.pO = this;
            occluder.SetUp();
        }
    }

    /// <summary>
    /// Uses sharedMaterial, so every renderer gets the library's valid or invalid material asset
    /// itself rather than its own per-renderer copy.
    /// </summary>
    public virtual void SetStyle( bool b)
    {
        if (npcOwned)
            return;

        foreach(MeshRenderer m in meshRenderers)
        {
            m.sharedMaterial = b ? styleLibrary.valid : styleLibrary.invalid;
        }
    }

    public virtual void SetEditStyle()
    {
        Debug.LogFormat("{0} Setting edit style", this.name);
        // The log runs on every call; the flag is only set when it is not already on and the
        // object is not NPC-owned.
        if (npcOwned || inEditMode)
            return;

        inEditMode = true;
    }

    public virtual void EndEditMode()
    {
        Debug.LogFormat("{0} End edit style", this.name);
        if (npcOwned)
            return;

        inEditMode = false;
    }

    public virtual void SetStyle(Style style = null, Skin skin = null)
    {
        if(npcOwned)
            return;

        // A null style, or one with an empty name, is replaced by whatever the library returns for
        // GetStyle(null).
        if (style == null || string.IsNullOrEmpty(style.name))
            style = styleLibrary.GetStyle(null);

        currentStyle = style;

        // Each SetStyle call ends in SetSkin and so destroys and re-instantiates the mesh object.
        SetSkin(skin);

        if (iObj)
        {
            // The old mesh's colliders and highlight are scheduled for destruction by the swap, so
            // the interactable must point at the new mesh's ones.
            iObj.interactionColliders = meshObject.interactionColliders;
            iObj.cheddarHighlight = meshObject.cheddarHighlight;
        }
    }

    public virtual void SetSkin(Skin skin = null)
    {
        if (npcOwned)
            return;

        if (skin == null && currentStyle != null)
            skin = currentStyle.GetSkin(null);

        // SwapMeshObject instantiates currentSkin.prefab, so a skin has to be resolved here.
        currentSkin = skin;

        SwapMeshObject();
    }

    /// <summary>
    /// Keeps refinery state across a mesh swap: it copies the old RefineryController into a
    /// RefineryObject, detaches and destroys the old mesh, instantiates the skin prefab as a child
    /// at this pose, and restores the state onto the new controller.
    /// </summary>
    void SwapMeshObject()
    {
       

        RefineryObject refineryController = null;
        if(meshObject)
        {
            RefineryController refineObj = meshObject.GetComponent<RefineryController>();
            if (refineObj)
            {
                refineryController = new RefineryObject();
                refineryController.active = refineObj.lit;
                refineryController.targetFuel = refineObj.activeFuel;
                refineryController.SaveFuels(refineObj.fuels);
                refineryController.SaveInputs(refineObj.inputs);
                refineryController.SaveOutputs(refineObj.outputs);
            }

            // Removed before destruction so the global event does not keep calling the old mesh's
            // manager.
            EventHandler.ContextualOverlap -= meshObject.contextualManager.OnContextualOverlap;

            // The meshes the old mesh hid through overlaps are re-shown before it goes away.
            RestoreOverlaps();
            // Unity defers Destroy to the end of the frame, so the old mesh object still exists
            // for the rest of this frame.
            Destroy(meshObject.gameObject);
        }

        // The new mesh is parented to this transform with the same position and rotation.
        meshObject = Instantiate(currentSkin.prefab, transform.position, transform.rotation, transform);
        meshObject.SetUp();
        

        EventHandler.ContextualOverlap += meshObject.contextualManager.OnContextualOverlap;

        if (refineryController != null)
        {
            RefineryController refineObj = meshObject.GetComponent<RefineryController>();
            if (refineObj)
            {
                // State is restored only if the new skin's prefab also has a RefineryController;
                // otherwise it is dropped.
                refineObj.RestoreData(refineryController);
            }
        }

        // The occluder getter now returns the new mesh object's occluder.
        if (occluder)
        {
            occluder.pO = this;
            occluder.SetUp();
        }


        // Calls DelayedOverlapCheck by name 1/16 of a second later, so renaming that method breaks
        // the call without a compile error.
        Invoke("DelayedOverlapCheck", 0.0625f);
    }

    void DelayedOverlapCheck()
    {
        // contextualManager reads as null when there is no mesh object, so the check is skipped.
        if(contextualManager != null)
        {
            contextualManager.CheckForOverlaps();
        }
    }

    //handles sound effecsts
    public void PlaceSound()
    {
        SoundManager.Play3D(currentStyle.placementSound, transform.position);
    }

    //handles the process of an in game interaction
    public virtual void Interact()
    {
    }

    //method called when object is deleted from scene
    public virtual void Delete()
    {
        // Refunds the style cost and re-shows any overlapped meshes before the mesh object deletes
        // itself.
        Player_ResourceManager.Instance.RefundWithOverflow(currentStyle.cost, transform);
        RestoreOverlaps();
        meshObject.Delete();

        // PlayClipAtPoint uses its own temporary audio source, so the clip keeps playing after
        // this object is removed.
        if (destroyClip)
            AudioSource.PlayClipAtPoint(destroyClip, transform.position);
    }

    public virtual void OnBeginBuilding() { }

    //method that returns if the object is visible
    public bool IsVisible()
    {
        // True as soon as any renderer is visible to any camera; false when there are none.
        foreach (MeshRenderer m in meshRenderers)
        {
            if (m.isVisible)
                return true;
        }

        return false;
    }

    //this is used to subscribe to events
    public virtual void HandleSubscriptions()
    {
        // Each += here has a matching -= in HandleUnsubscriptions; calling this twice without
        // unsubscribing adds each handler twice.
        EventHandler.BuildColliderRequest += RequestBuildColliders;
        EventHandler.BeginBuilding += OnBeginBuilding;
        EventHandler.EndBuilding += EndPreview;
        EventHandler.EnterBuilding += OnEnterBuilding;

        if (meshObject)
            EventHandler.ContextualOverlap += meshObject.contextualManager.OnContextualOverlap;
        
    }

    //this is used to unsubscribe from events
    public virtual void HandleUnsubscriptions()
    {
        EventHandler.BuildColliderRequest -= RequestBuildColliders;
        EventHandler.BeginBuilding -= OnBeginBuilding;
        EventHandler.EndBuilding -= EndPreview;
        EventHandler.EnterBuilding -= OnEnterBuilding;

        if (meshObject)
            EventHandler.ContextualOverlap -= meshObject.contextualManager.OnContextualOverlap;

    }

    public virtual void PollForBuildColliders(){
    }

    public virtual void ScrollAdjust(float dir){
    }

    public virtual void ContextualFadeAdjust(int levelsAbovePlayer)
    {
    }

    protected virtual void EndPreview()
    {
        
    }
    public virtual void RequestBuildColliders(ConstructType requester, ConstructType match, FixedConstructConnection info)
    {

    }

   
    //this method handles two way interfacing for occlusion tracking
    protected void MakeDependantConnection(PlaceableObject pObj)
    {
        // Makes a two-way link: pObj lists this as a dependant and this lists pObj as a
        // dependency; the Contains checks keep either list from holding duplicates.
        if (!pObj.dependants.Contains(this))
            pObj.dependants.Add(this);

        if (!dependencies.Contains(pObj))
            dependencies.Add(pObj);
       
    }

    protected void RemoveAllConnections()
    {
       // First removes this object from each dependency's dependants, skipping destroyed entries.
       foreach(PlaceableObject pO in dependencies)
        {
            if (pO == null)
                continue;
            if (pO.dependants.Contains(this))
            {
                pO.dependants.Remove(this);
                pO.dependants.TrimExcess();
            }

        }
       // Then deletes every dependant, iterating over a copy so changes to dependants during a
       // Delete call do not break the loop.
       foreach (PlaceableObject pO in dependants.ToArray())
        {
            if (pO == null)
                continue;
            pO.Delete();
        }
    }
    
    //method used to implmenet basic dependency handlings
    protected virtual void GetDependencies()
    {

    }

    public virtual void CheckLayer(float t)
    {

        // Counts as faded only when alpha exactly equals Construct.invisibleValue; with no
        // occluder both isFadedInAnyWay and notFaded are false.
        isFadedInAnyWay = occluder && occluder.alpha == Construct.invisibleValue;
        notFaded = occluder != null ? !(occluder.alpha == Construct.invisibleValue) : false;

        bool playerIsModifying = false;
        // "ConstructIgnore" also contains "Construct", so objects on either layer enter this
        // branch and can switch back and forth. The Decoration branch works the same way. An
        // object without an occluder keeps its layers.
        if (occluder && LayerMask.LayerToName(gameObject.layer).Contains("Construct"))
        {
            // Example: an occluder with 3 renderers and 3 half-fade exclusions while the player is
            // in Edit state gives playerIsModifying, so the object stays on Construct even when
            // faded.
            bool noMeshExclusions = occluder.meshRenderers.Length == occluder.halfFadeExclusions.Count;
            bool playerIsEditing = PlayerInfo.playerState == States.Edit;
            playerIsModifying = noMeshExclusions && playerIsEditing;

            gameObject.layer = isFadedInAnyWay && !playerIsModifying ? LayerMask.NameToLayer("ConstructIgnore") : LayerMask.NameToLayer("Construct") ;

            // Colliders on the ignore list or on "Ignore Raycast" keep their layer; the
            // interactable's own collider goes back to its recorded layer instead of Construct.
            foreach (Collider c in colliders)
            {
                if (!meshObject.layerChangeIgnoreColliders.Contains(c) && c != null)
                    if(c.gameObject.layer != LayerMask.NameToLayer("Ignore Raycast"))
                        c.gameObject.layer = isFadedInAnyWay && !playerIsModifying ? LayerMask.NameToLayer("ConstructIgnore") : iObj && iObj.gameObject == c.gameObject ? iObjLayer : LayerMask.NameToLayer("Construct");
            }

            // Mesh colliders copy whatever layer the root object just received.
            foreach (Collider c in meshObject.colliders)
            {
                if (!meshObject.layerChangeIgnoreColliders.Contains(c) && c != null)
                    if(c.gameObject.layer != LayerMask.NameToLayer("Ignore Raycast"))
                        c.gameObject.layer = gameObject.layer;
            }

            // Occlusion colliders follow the fade state alone, so they move to ConstructIgnore
            // even while the player is modifying.
            foreach(Collider c in occluder.occlusionColliders)
            {
                if (!meshObject.layerChangeIgnoreColliders.Contains(c) && c != null)
                    if(c.gameObject.layer != LayerMask.NameToLayer("Ignore Raycast"))
                        c.gameObject.layer = isFadedInAnyWay ? LayerMask.NameToLayer("ConstructIgnore") : iObj && iObj.gameObject == c.gameObject ? iObjLayer : LayerMask.NameToLayer("Construct");
            }

            SetLayerForSubInteractors(isFadedInAnyWay, "ConstructIgnore");
        }
        //do decoration layer stuff
        else if (LayerMask.LayerToName(gameObject.layer).Contains("Decoration"))
        {
            if (DEBUG)
            {
                string layerString = isFadedInAnyWay ? "DecorationIgnore" : "Decoration"; 
                Debug.LogFormat("Layer is {0}",layerString);
            }

            gameObject.layer = isFadedInAnyWay ? LayerMask.NameToLayer("DecorationIgnore") : LayerMask.NameToLayer("Decoration");

            if (DEBUG) Debug.LogFormat("{0} was on a Decoration layer. Now set to layer: {1}", gameObject.name, LayerMask.LayerToName(gameObject.layer));

            foreach (Collider c in colliders)
            {
                if (!meshObject.layerChangeIgnoreColliders.Contains(c) && c != null)
                    if (c.gameObject.layer != LayerMask.NameToLayer("Ignore Raycast"))
                        c.gameObject.layer = isFadedInAnyWay ? LayerMask.NameToLayer("DecorationIgnore") : iObj && iObj.gameObject == c.gameObject ? iObjLayer : LayerMask.NameToLayer("Decoration");
            }
            
            foreach (Collider c in occluder.occlusionColliders)
            {
                if (!meshObject.layerChangeIgnoreColliders.Contains(c) && c != null)
                    if (c.gameObject.layer != LayerMask.NameToLayer("Ignore Raycast"))
                        c.gameObject.layer = isFadedInAnyWay ? LayerMask.NameToLayer("DecorationIgnore") : iObj && iObj.gameObject == c.gameObject ? iObjLayer : LayerMask.NameToLayer("Decoration");
            }


            SetLayerForSubInteractors(isFadedInAnyWay, "DecorationIgnore");
        }

        if(iObj)
        {
            // Interaction is fade-locked whenever the object is faded, unless the player is
            // modifying it.
            iObj.fadeLock = isFadedInAnyWay && !playerIsModifying ;

            if (!npcOwned)
            {
                // The name test matches ConstructIgnore, DecorationIgnore and "Ignore Raycast";
                // e.g. a root on ConstructIgnore with a faded occluder gets forceOff true.
                iObj.forceOff = occluder != null ? LayerMask.LayerToName(gameObject.layer).Contains("Ignore") && !notFaded : false;
            }
            
            // A forced-off interactable has its colliders disabled and skips the state-based
            // interactibility update.
            if (iObj.forceOff)
            {
                iObj.EnableInterationColliders(false);
                return;
            }
            // Interactibility is set from the player's current state compared with Grounded.
            iObj.SetInteractibility(Singleton<Player>.Instance.currentState.state, States.Grounded);
        }
    }

    /// <summary>
    /// Sub-interactors already forced off are left as they are; the others get interaction
    /// colliders only when the object is not faded and they report compatibleUseState.
    /// </summary>
    void SetLayerForSubInteractors(bool ignore, string ignoreLayer)
    {
        if (!meshObject)
            return;

        foreach (InteractableObject subIob in meshObject.subInteractors)
        {
            if (!subIob)
                continue;

            if (subIob.forceOff)
                continue;

            basicCheck = !ignore && subIob.compatibleUseState;
            subIob.fadeLock = ignore;
            subIob.EnableInterationColliders(basicCheck);
        }
    }

    /// <summary>
    /// Written by CheckLayer(float) on each call and read by other code through these public
    /// fields.
    /// </summary>
    public bool isFadedInAnyWay;
    public bool notFaded;
    bool isOnPLayerLevel;
    bool basicCheck;
    public bool DEBUG;

    //Used to check and set the layer of the object based on compatibilities
    public virtual void CheckLayer(BuildSettings b)
    {
        isFaded = occluder && occluder.alpha == Construct.invisibleValue;
        canBuildOn = Construct.CheckConstructCompatibilities(constructType, b.buildRayInteract);

        // Decoration uses the Decoration layer pair; every other construct type uses the Construct
        // pair.
        ignoreLayer = constructType == ConstructType.Decoration ? LayerMask.NameToLayer("DecorationIgnore") : LayerMask.NameToLayer("ConstructIgnore");
        validLayer = constructType == ConstructType.Decoration ? LayerMask.NameToLayer("Decoration") : LayerMask.NameToLayer("Construct");

        SetLayer(isFaded || !canBuildOn ? ignoreLayer : validLayer);

        // Any type outside the ignore mask counts as an obstruction, because the mask is inverted
        // with ~.
        isObstruction = Construct.CheckConstructCompatibilities(constructType, ~b.ignoreMask);
        isContact = Construct.CheckConstructCompatibilities(constructType, b.contactTypes);

        if(DEBUG)
        {
            Debug.LogFormat("{0} layer set to {1}", this.name, LayerMask.LayerToName(gameObject.layer));
        }
        // Obstruction and contact gives the combined tag, obstruction alone gives
        // Obstruction_ONLY, contact alone gives Contact_ONLY, and neither gives Ignore.
        if (isObstruction)
        {
            SetTag(isContact ? both : oTag);
        }
        else if (isContact)
        {
            SetTag(cTag);
        }
        else
        {
            SetTag(none);
        }
    }

    protected void OnEnterBuilding(Collider col)
    {
    }

    bool canBuildOn;
    int ignoreLayer, validLayer;
    bool isObstruction;
    bool isContact;

    /// <summary>
    /// Unity throws when a GameObject is given a tag that is not defined in the project, so these
    /// names must exist there.
    /// </summary>
    string oTag = "Obstruction_ONLY";
    string cTag = "Contact_ONLY";
    string both = "Obstruction_AND_Contact";
    string none = "Ignore";

    //this method is used to set the layers of the colliders associated to this object
    protected void SetLayer( int layer)
    {
        if (DEBUG)
        {
            Debug.LogFormat("{0} calling 'SetLater(int layer)'", this.name);
        }
        foreach (Collider c in colliders)
        {
            // Colliders on the mesh object's ignore list keep their layer; null entries are
            // skipped.
            if (meshObject && meshObject.layerChangeIgnoreColliders.Contains(c))
                continue;


            if (c != null)
                c.gameObject.layer = layer;
        }

        // Finds and sets up a mesh object if none is cached yet, so the mesh colliders below can
        // still be covered.
        if (meshObject == null)
        {
            meshObject = GetComponentInChildren<PlaceableMesh>();

            if (meshObject != null)
                meshObject.SetUp();
        }
      
        if (meshObject)
        {
            foreach (Collider c in meshObject.colliders)
            {
                if (DEBUG)
                {
                    Debug.LogFormat("{0} processing {1} - Layer{2}", this.name, c.name, LayerMask.LayerToName(layer));
                }

                if (meshObject.layerChangeIgnoreColliders.Contains(c))
                    continue;


               if(c != null)
                {
                    c.gameObject.layer = layer;
                    if (DEBUG)
                    {
                        Debug.LogFormat("SubCol {0} set to layer {1}", c.name, LayerMask.LayerToName(layer));
                    }
                }
            }
        }
        
    }

    //this method is used to set the tag of the gameobject
    protected void SetTag( string tag)
    {
        if (DEBUG)
        {
            Debug.LogFormat("{0} tag = {1}", name, tag);
        }
        // Tags the root and all colliders not on the ignore list; unlike SetLayer this requires
        // meshObject to be set.
        this.tag = tag;

        foreach(Collider c in colliders)
        {
            if (meshObject.layerChangeIgnoreColliders.Contains(c))
                continue;

            if (c != null)
                c.gameObject.tag = tag;
        }

        foreach(Collider c in meshObject.colliders)
        {
            if (meshObject.layerChangeIgnoreColliders.Contains(c))
                continue;

            if (c != null)
                c.gameObject.tag = tag;
        }
    }

    //method used to restore any previous contextual overlaps
    protected void RestoreOverlaps()
    {
        // Each contextual mesh this object's overlap had hidden is turned back on, and its own
        // manager is told to undo the overlap from the current mesh, so this must run before the
        // mesh is destroyed.
        foreach(ContextualMesh c in contextualManager.removed)
        {
            c.gameObject.SetActive(true);

            c.manager.contextualManager.UndoOverlapFrom(meshObject);
        }
    }

    public virtual void Fade(FadeSource source, FadeSource remove = FadeSource.None)
    {
        // The same fade change goes to the mesh object's occluder and to the root's occluder, if
        // each is present.
        occluder?.ChangeFadeSources (source, remove);
        parentOccluder?.ChangeFadeSources (source, remove);
    }

    public virtual void HandleContextualSnapChange(){}

    bool isFaded;

    //method used to display wireframe gizmos for use during EditorGUI
	protected virtual void OnDrawGizmosSelected()
    {

    }
}

//<summary>
//Derived class of PlaceablePreviewObject, used to align a fence style object automatically to a jagged terrain while maintaining
//a flat preview
//</summary>
[System.Serializable]
public class PlaceablePreviewFence: PlaceablePreviewObject
{
	/// <summary>
	/// SetValidity tints these renderers instead of the base mesh renderers.
	/// </summary>
	public MeshRenderer [] fenceRenderers; //mesh renderers of main mesh fence component
    public FencePositioner fence; //postioner attached to fence

    /// <summary>
    /// Empty, so no ghost object is created for fence previews.
    /// </summary>
    public override void CreateGhostObject(PlaceableObject pO)
    {
    }

    void Update()
    {
        // Re-fits the fence to the terrain every frame while the preview exists.
        fence.AdjustFence();
    }

    public override void SetValidity(bool state)
    {
        foreach (MeshRenderer m in fenceRenderers)
        {
            // Assigning .material gives each renderer its own material instance, unlike the
            // sharedMaterial used by PlaceableObject.SetStyle(bool).
            m.material = state ? valid : invalid;
        }
    }
}
