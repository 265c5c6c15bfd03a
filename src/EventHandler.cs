/*
 * Acts as one global, static message hub for combat hits, building placement, saving and loading,
 * plants and water, UI drag and hotbar actions, quests and status effects. Each event or delegate
 * field is paired with an On-prefixed raiser, so senders and listeners never hold references to
 * each other. Listeners attach with += and detach with -=. A raiser calls every attached handler
 * in the order they were added and passes its arguments through unchanged. Because every raiser
 * uses the null-conditional call, raising an event with no subscribers does nothing. Many events
 * also expose a subscriber count built from the invocation list, and three members are plain
 * delegate fields rather than events.
 */
using System;
using Flow.StatusEffects;
using UnityEngine;

public static class EventHandler
{
#region events
/// <summary>
/// The signature carries only the attacker's Transform and a crit flag, so a listener that needs
/// the victim must get it some other way.
/// </summary>
public delegate void EntityAttackedHandler(Transform attacker, bool isCrit);
/// <summary>
/// Static events keep a reference to every subscriber's target object until it unsubscribes. A
/// listener whose object is destroyed without detaching stays in the list and is still called.
/// </summary>
public static event EntityAttackedHandler EntityAttacked;
    
/// <summary>
/// The null-conditional call reads the event field once. A handler removed between the check and
/// the call therefore cannot cause a null dereference. With no subscribers nothing happens.
/// </summary>
public static void OnEntityAttacked(Transform attacker, bool isCrit) => EntityAttacked?.Invoke(attacker, isCrit);

/// <summary>
/// GenericHandler is the shared parameterless signature for most argument-free events here. A few
/// events use System.Action instead, which has the same shape but is a different delegate type. A
/// stored GenericHandler instance cannot be added to an Action event, though a method group can
/// subscribe to either.
/// </summary>
public delegate void GenericHandler();
public static event GenericHandler PlayerAttackEnded;
    
/// <summary>
/// If one handler throws, the handlers after it in the list do not run, and the exception reaches
/// the caller of the raiser.
/// </summary>
public static void OnPlayerAttackEnded() => PlayerAttackEnded?.Invoke();

public static event GenericHandler LevelLoaded;
    /// <summary>
    /// Counts entries in the invocation list, not distinct listeners. One method subscribed twice
    /// plus another subscribed once gives 3. Returns 0 instead of throwing while the event field is
    /// null.
    /// </summary>
    public static int LevelLoadedSubs => LevelLoaded == null ? 0 : LevelLoaded.GetInvocationList().Length;

    public static void OnLevelLoaded() => LevelLoaded?.Invoke();

    /// <summary>
    /// Signature of the callback passed through ValidateHit. It receives the Health component that
    /// was hit and the hit details.
    /// </summary>
    public delegate void DamageCallBack(Health hitObj, HitInformation info);

    /// <summary>
    /// The raiser only forwards the caller's DamageCallBack. Whether it runs, and how often,
    /// depends on the subscribers, and with several subscribers each receives the same callback
    /// reference.
    /// </summary>
    public delegate void ValidateHitHandler(GameObject hitObj, HitInformation hitInfo, DamageCallBack callBack);
public static event ValidateHitHandler ValidateHit;
    public static int ValidateHitSubs => ValidateHit == null ? 0 : ValidateHit.GetInvocationList().Length;

    public static void OnValidateHit(GameObject hitObj, HitInformation hitInfo, DamageCallBack callBack) =>
        ValidateHit?.Invoke(hitObj, hitInfo, callBack);

    public delegate void DamageHandler(GameObject hitObj, HitInformation hitInfo);
/// <summary>
/// Unlike ValidateHit, Damage carries no callback; listeners get only the raw GameObject and the
/// hit details.
/// </summary>
public static event DamageHandler Damage;
    public static int DamageSubs => Damage == null ? 0 : Damage.GetInvocationList().Length;

    public static void OnDamage(GameObject hitObj, HitInformation hitInfo) => Damage?.Invoke(hitObj, hitInfo);

    /// <summary>
    /// The cap default of 200 is declared on both the delegate and OnHeal. OnHeal always passes cap
    /// explicitly, so a caller who omits it sends 200 to every handler.
    /// </summary>
    public delegate void HealHandler(GameObject target, int hp, int cap = 200);
public static event HealHandler Heal;
    public static void OnHeal(GameObject target, int hp, int cap = 200) => Heal?.Invoke(target, hp, cap);

    /// <summary>
    /// StateChange and RequestStateChange share one signature with the old and new States. Nothing
    /// here links them, so raising a request does not raise StateChange.
    /// </summary>
    public delegate void StateChangeHandler(States from, States to);
public static event StateChangeHandler StateChange;
public static event StateChangeHandler RequestStateChange;
public static void OnStateChange(States from, States to) => StateChange?.Invoke(from, to);
    public static void OnRequestStateChange(States from, States to) => RequestStateChange?.Invoke(from, to);

    #endregion

#region fade

/// <summary>
/// FloatHandler carries one float. OnOcclude passes an angle through it, and RollCoolDown reuses
/// the same type.
/// </summary>
public delegate void FloatHandler(float f);
public static event FloatHandler Occlude;
    public static event GenericHandler Unocclude;
    public static event GenericHandler AggregateOcclude;
    
    
    /// <summary>
    /// Only Occlude and Unocclude get subscriber counts; AggregateOcclude, FilterOcclusion,
    /// UpdateUI and Fade have none.
    /// </summary>
    public static int OnOccludeSubs => Occlude == null ? 0 : Occlude.GetInvocationList().Length;
    public static int OnUnoccludeSubs => Unocclude == null ? 0 : Unocclude.GetInvocationList().Length;
    public static void OnOcclude(float angle) => Occlude?.Invoke(angle);
    public static void OnAggregateOcclude() => AggregateOcclude?.Invoke();
    public static void OnUnocclude() => Unocclude?.Invoke();

    public static event GenericHandler FilterOcclusion;
    public static void OnFilterOcclusion() => FilterOcclusion?.Invoke();

    public static event GenericHandler UpdateUI;
    public static void OnUpdateUI() => UpdateUI?.Invoke();
    
    public static event GenericHandler Fade;
    public static void OnFade() => Fade?.Invoke();

    //Specific to placement fades;
    public delegate void IntSelectHandler(int slot);
    /// <summary>
    /// IntSelectHandler names its parameter slot, but OnContextualFadeAdjust feeds it its lvl
    /// argument. The same delegate type also serves hotbar deselect, unequip, global fade change
    /// and warp events.
    /// </summary>
    public static event IntSelectHandler ContextualFadeAdjust;
    public static void OnContextualFadeAdjust(int lvl) => ContextualFadeAdjust?.Invoke(lvl);

    #endregion fade

#region placement

/// <summary>
/// This is a plain delegate field rather than an event. Code outside the class can overwrite it
/// with =, which drops other handlers, set it to null, or invoke it directly without going through
/// OnPrePlacedCheck.
/// </summary>
public static GenericHandler PrePlacedCheck;
    public static void OnPrePlacedCheck() => PrePlacedCheck?.Invoke();
    
    public delegate void PlaceObjectHandler(PlaceableObject placedObject);
public static event PlaceObjectHandler PlaceObject;
    public static void OnPlaceObject(PlaceableObject placedObject) => PlaceObject?.Invoke(placedObject);

    public delegate void RequestBuildPointHandler(Vector3 pos, Construct objectToPlace);
/// <summary>
/// RequesClosestConstruct uses PositionRequestHandler, which is declared further down in the plants
/// region. C# resolves nested delegate types regardless of declaration order.
/// </summary>
public static event RequestBuildPointHandler RequesBuildPoint;
public static event PositionRequestHandler RequesClosestConstruct;

    public static void OnRequestBuildPoint(Vector3 pos, Construct objectToPlace) =>
        RequesBuildPoint?.Invoke(pos, objectToPlace);

    public static void OnRequestClosestConstruct(Vector3 pos) => RequesClosestConstruct?.Invoke(pos);

    public delegate void EnterBuildingHandler(Collider col);
public static event EnterBuildingHandler EnterBuilding;
    public static void OnEnterBuilding(Collider col) => EnterBuilding?.Invoke(col);

    /// <summary>
    /// BeginBuilding and EndBuilding are separate events. Nothing here tracks whether a begin is
    /// still open, so pairing the two calls is left to the callers.
    /// </summary>
    public static event GenericHandler BeginBuilding;
    public static event GenericHandler EndBuilding;
    public static void OnBeginBuilding() => BeginBuilding?.Invoke();
    public static void OnEndBuilding() => EndBuilding?.Invoke();

    public static event GenericHandler BuildingPlaced;
    public static void OnBuildingPlaced() => BuildingPlaced?.Invoke();


    public delegate void ConstructOverlapHandler(Construct c);
    public static event ConstructOverlapHandler ConstructOverlap;

    public static void OnConstructOverlap(Construct c) => ConstructOverlap?.Invoke(c);

    public static event GenericHandler DeleteObject;
    
    public static void OnDeleteObject() => DeleteObject?.Invoke();

    /// <summary>
    /// The raiser's short parameters r, m and info map in order to requester, match and
    /// requestInfo. Swapping the two ConstructType arguments would compile but reverse their
    /// meaning for listeners.
    /// </summary>
    public delegate void BuildColliderRequestHandler(ConstructType requester, ConstructType match, FixedConstructConnection requestInfo);
public static event BuildColliderRequestHandler BuildColliderRequest;

    public static void OnBuildColliderRequest(ConstructType r, ConstructType m, FixedConstructConnection info) =>
        BuildColliderRequest?.Invoke(r, m, info);

    /// <summary>
    /// FadeToggle passes a screenshot-mode flag, while GlobalFadeBegin and GlobalFadeEnd below take
    /// no arguments.
    /// </summary>
    public delegate void FadeToggleHandler(bool screenShotMode);
    public static event FadeToggleHandler FadeToggle;
    
    public static void OnFadeToggle(bool screenShotMode) => FadeToggle?.Invoke(screenShotMode);
    public static event GenericHandler GlobalFadeBegin;
    public static event GenericHandler GlobalFadeEnd;
    public static void OnGlobalFadeBegin() => GlobalFadeBegin?.Invoke();
    
    public static void OnGlobalFadeEnd() => GlobalFadeEnd?.Invoke();

    public static event GenericHandler SaveBuilding;

    public static void OnSaveBuilding() => SaveBuilding?.Invoke();

    public static event GenericHandler SaveResources;

    /// <summary>
    /// The save and load counts are separate properties; each returns 0 while its event is null.
    /// </summary>
    public static int SaveResourceSubscriptions
    {
        get { return SaveResources == null ? 0 : SaveResources.GetInvocationList().Length; }
    }
    public static int LoadResourceSubscriptions
    {
        get { return LoadResources == null ? 0 : LoadResources.GetInvocationList().Length; }
    }

    /// <summary>
    /// LoadResources is declared after the property that reads it, which is valid because member
    /// order does not matter within a class.
    /// </summary>
    public static event GenericHandler LoadResources;

    public static void OnSaveResources() => SaveResources?.Invoke();

    public static void OnLoadResources() => LoadResources?.Invoke();

    public static int DisplayRackSaveSubs
    {
        get { return SaveDisplayRacks == null ? 0 : SaveDisplayRacks.GetInvocationList().Length; }
    }
    public static int DisplayRackLoadSubs
    {
        get { return LoadDisplayRacks == null ? 0 : LoadDisplayRacks.GetInvocationList().Length; }
    }
    public static event GenericHandler SaveDisplayRacks;

    public static event GenericHandler LoadDisplayRacks;
    public static void OnSaveDisplayRacks() => SaveDisplayRacks?.Invoke();
    public static void OnLoadDisplayRacks() => LoadDisplayRacks?.Invoke();

    public static int SavePlantSubs
    {
        get { return SavePlants == null ? 0 : SavePlants.GetInvocationList().Length; }
    }
    public static event GenericHandler SavePlants;
    

    public static void OnSavePlants() => SavePlants?.Invoke();

    /// <summary>
    /// Despite its general name, this searches only the SavePlants invocation list. Each entry is
    /// cast back and compared with delegate equality (same target object and method), so a
    /// separately created delegate for the same method on the same object still matches. If saveSub
    /// itself combines several methods, it equals no single entry and the result is false.
    /// </summary>
    public static bool IsSubscribed(GenericHandler saveSub)
    {
        // The guard is needed because calling GetInvocationList on a null event would throw.
        if (SavePlants == null)
            return false;
        foreach (Delegate del in SavePlants.GetInvocationList())
            if ((GenericHandler)del == saveSub)
                return true;
        return false;
    }
    
    public static int LoadPlantSubs
    {
        get { return LoadPlants == null ? 0 : LoadPlants.GetInvocationList().Length; }
    }
    public delegate void LoadPlantHandler(PlantSaveData pData);
/// <summary>
/// Unlike SavePlants, LoadPlants carries a PlantSaveData argument, and every listener receives that
/// same object.
/// </summary>
public static event LoadPlantHandler LoadPlants;
    public static void OnLoadPlants(PlantSaveData pData) => LoadPlants?.Invoke(pData);

    public static int SaveWaterSubs
    {
        get { return SaveWater == null ? 0 : SaveWater.GetInvocationList().Length; }
    }
    public static int LoadWaterSubs
    {
        get { return LoadWater == null ? 0 : LoadWater.GetInvocationList().Length; }
    }
    public static event GenericHandler SaveWater;
    public static event GenericHandler LoadWater;
    public static void OnSaveWater() => SaveWater?.Invoke();
    public static void OnLoadWater() => LoadWater?.Invoke();

    /// <summary>
    /// The count is named AfterBuildLoadSubs while the event is AfterBuildingLoad; both refer to
    /// the same invocation list.
    /// </summary>
    public static int AfterBuildLoadSubs
    {
        get { return AfterBuildingLoad == null ? 0 : AfterBuildingLoad.GetInvocationList().Length; }
    }
    public static event GenericHandler AfterBuildingLoad;
    /// <summary>
    /// Raises AfterBuildingLoad.
    /// </summary>
    public static void OnAfterBuildingLoad() => AfterBuildingLoad?.Invoke();

    //Misc Info
    public static int SaveMiscLevelSubs
    {
        get { return SaveMiscLevelInfo == null ? 0 : SaveMiscLevelInfo.GetInvocationList().Length; }
    }
    public static int LoadMiscLevelSubs
    {
        get { return LoadMiscLevelInfo == null ? 0 : LoadMiscLevelInfo.GetInvocationList().Length; }
    }
    /// <summary>
    /// The misc-level save and load events use System.Action rather than GenericHandler; both take
    /// no arguments.
    /// </summary>
    public static event Action SaveMiscLevelInfo;

    public static event Action LoadMiscLevelInfo;
    public static void OnSaveMiscLevelInfo() => SaveMiscLevelInfo?.Invoke();

    public static void OnLoadMiscLevelInfo() => LoadMiscLevelInfo?.Invoke();

    /// <summary>
    /// LoadDataBase has no subscriber count, unlike most save and load events in this region.
    /// </summary>
    public static event GenericHandler LoadDataBase;
    public static void OnLoadDataBase() => LoadDataBase?.Invoke();

    #endregion placement

#region level

/// <summary>
/// PositionDirectionRequestHandler takes only a Transform, which holds both position and rotation.
/// It types AutoInteractionCheck here and the HarvestCrop field in the plants region.
/// </summary>
public delegate void PositionDirectionRequestHandler(Transform t);
public static event PositionDirectionRequestHandler AutoInteractionCheck;
    public static int AutoInteractionCheckSubs => AutoInteractionCheck == null ? 0 : AutoInteractionCheck.GetInvocationList().Length;

    public static void OnAutoInteractionCheck(Transform t) => AutoInteractionCheck?.Invoke(t);

    public delegate void ManualInteractionCheckHandler(Collider c);
public static event ManualInteractionCheckHandler ManualInteractionCheck;
public static int ManualInteractionCheckSubs => ManualInteractionCheck == null ? 0 : ManualInteractionCheck.GetInvocationList().Length;

    public static void OnManualInteractionCheck(Collider c) => ManualInteractionCheck?.Invoke(c);

    //Specific to cursor
    public delegate void CursorChangeHandler(CursorTypes c);
/// <summary>
/// The class stores no current cursor, so a subscriber added later does not learn the last
/// CursorTypes value sent.
/// </summary>
public static event CursorChangeHandler CursorChange;
public static int CursorChangeSubs => CursorChange == null ? 0 : CursorChange.GetInvocationList().Length;
    public static void OnCursorChange(CursorTypes c) => CursorChange?.Invoke(c);

    /// <summary>
    /// HighLight has a count but CleanUpHighLight does not, and the two are raised independently of
    /// each other.
    /// </summary>
    public static event GenericHandler HighLight;
    public static event GenericHandler CleanUpHighLight;
    public static int HighLightSubs => HighLight == null ? 0 : HighLight.GetInvocationList().Length;
    public static void OnHighLight() => HighLight?.Invoke();
    public static void OnCleanUpHighLight() => CleanUpHighLight?.Invoke();

    //Day/Night Cycle
    public static event GenericHandler SaveTime;
    /// <summary>
    /// Time, restored structure, player and refinery data each have an argument-free save event and
    /// load event. What gets written or read is entirely up to the listeners.
    /// </summary>
    public static event GenericHandler LoadTime;
    public static void OnSaveTime() => SaveTime?.Invoke();
    public static void OnLoadTime() => LoadTime?.Invoke();
    
    public static event GenericHandler SaveRestoredStructure;
    public static event GenericHandler LoadRestoredStructure;
    /// <summary>
    /// Raises SaveRestoredStructure.
    /// </summary>
    public static void OnSaveRestoredStructure() => SaveRestoredStructure?.Invoke();
    public static void OnLoadRestoredStructure() => LoadRestoredStructure?.Invoke();


    public static event GenericHandler SavePlayer;

    public static event GenericHandler LoadPlayer;

    public static void OnSavePlayer() => SavePlayer?.Invoke();
    public static void OnLoadPlayer() => LoadPlayer?.Invoke();

    public static event GenericHandler SaveRefineries;

    public static void OnSaveRefineries() => SaveRefineries?.Invoke();

    public static event GenericHandler LoadRefineries;

    public static void OnLoadRefineries() => LoadRefineries?.Invoke();

    /// <summary>
    /// No member here raises SaveComplete after the other save events; it fires only when a caller
    /// invokes OnSaveComplete.
    /// </summary>
    public static event Action SaveComplete;

    public static void OnSaveComplete() => SaveComplete?.Invoke();

    #endregion

#region plants

public delegate void ContextualOverlapHandler(ContextualMesh overlapper);
public static event ContextualOverlapHandler ContextualOverlap;

    public static void OnContextualOverlap(ContextualMesh overlapper) => ContextualOverlap?.Invoke(overlapper);

    /// <summary>
    /// playEffects defaults to true on both the delegate and the raiser, so calling OnPlantCrop
    /// with two arguments hands true to every listener.
    /// </summary>
    public delegate void PlantCropHandler(Transform plantZone, Plant plant, bool playEffects = true);
public static event PlantCropHandler PlantCrop;
    public static void OnPlantCrop(Transform plantZone, Plant plant, bool playEffects = true) => PlantCrop?.Invoke(plantZone, plant, playEffects);

    /// <summary>
    /// PlantAllCrop adds a Scriptable_Resource argument to the PlantCrop shape and names its
    /// Transform t rather than plantZone.
    /// </summary>
    public delegate void PlantAllCropHandler(Transform t, Plant plant, Scriptable_Resource resource, bool playEffects = true);
public static event PlantAllCropHandler PlantAllCrop;
    public static void OnPlantAllCrop(Transform t, Plant plant, Scriptable_Resource resource, bool playEffects = true) => PlantAllCrop?.Invoke(t, plant, resource, playEffects);

    public delegate void PositionRequestHandler(Vector3 pos);

    /// <summary>
    /// HarvestCrop is a plain delegate field, not an event, so other classes may replace it with =
    /// or call it directly. OnHarvest is its raiser even though the names differ.
    /// </summary>
    public static PositionDirectionRequestHandler HarvestCrop;

    public static void OnHarvest(Transform t) => HarvestCrop?.Invoke(t);

    public delegate void WaterSoilHandler(GameObject go);
    public static event WaterSoilHandler WaterSoil;
    public static void OnWaterSoil(GameObject go) => WaterSoil?.Invoke(go);

    public static int TowerHandlerCount
    {
        get { return TowerPlaced == null ? 0 : TowerPlaced.GetInvocationList().Length; }
    }
    /// <summary>
    /// Unlike TowerHandlerCount, which falls back to 0, this returns null when no tower listeners
    /// exist, so callers need a null check before iterating.
    /// </summary>
    public static Delegate[] TowerHandlerSubs
    {
        get { return TowerPlaced == null ? null : TowerPlaced.GetInvocationList(); }
    }

    /// <summary>
    /// TowerPlacedHandler is reused by TowerActivate and TowerRemoved, so all three tower events
    /// hand listeners a WaterTower.
    /// </summary>
    public delegate void TowerPlacedHandler(WaterTower tower);
public static event TowerPlacedHandler TowerPlaced;
    public static void OnTowerPlaced(WaterTower tower) => TowerPlaced?.Invoke(tower);


    public static event TowerPlacedHandler TowerActivate;

    public static void OnTowerActivate(WaterTower tower) => TowerActivate?.Invoke(tower);
    public static event TowerPlacedHandler TowerRemoved; 
    
    public static void OnTowerRemoved(WaterTower tower) => TowerRemoved?.Invoke(tower);
    /// <summary>
    /// The raiser for PowerSourcePlaced is named OnPowerSourcePlacedHandler. PowerSourceRemoved
    /// passes no Windmill, so its arguments do not say which source went away.
    /// </summary>
    public delegate void PowerSourcePlacedHandler(Windmill mill);

    public static event PowerSourcePlacedHandler PowerSourcePlaced;
    public static void OnPowerSourcePlacedHandler(Windmill mill) => PowerSourcePlaced?.Invoke(mill);
    
    public static event Action PowerSourceRemoved;
    public static void OnPowerSourceRemoved() => PowerSourceRemoved?.Invoke();

    public static event GenericHandler InsufficientWater;
    public static void OnInsufficientWater() => InsufficientWater?.Invoke();

    #endregion plants

#region ui

/// <summary>
/// InteractionHandler also types EnemyKilled further down, where the Transform passed is the enemy.
/// </summary>
public delegate void InteractionHandler(Transform t);
public static event InteractionHandler BeginInteraction;
    public static event InteractionHandler EndInteraction;
    public static int BeginInteractionSubs => BeginInteraction == null ? 0 : BeginInteraction.GetInvocationList().Length;
    public static int EndInteractionSubs => EndInteraction == null ? 0 : EndInteraction.GetInvocationList().Length;

    public static void OnBeginInteraction(Transform t) => BeginInteraction?.Invoke(t);
    public static void OnEndInteraction(Transform t) => EndInteraction?.Invoke(t);

    public delegate void ChangeTerrainHandler(Collider c);
public static event ChangeTerrainHandler ChangeTerrain;
    public static void OnChangeTerrain(Collider c) => ChangeTerrain?.Invoke(c);

    /// <summary>
    /// UIGrabHandler is reused by HoverOver and HoverEnd, both of which pass an ItemSlot.
    /// </summary>
    public delegate void UIGrabHandler(ItemSlot target);
public static event UIGrabHandler UIGrab;
    public static void OnUIGrab(ItemSlot target) => UIGrab?.Invoke(target);

    /// <summary>
    /// UIDrag fires once per call with the dragged IDragDropable and a Vector2 screen position. How
    /// often it is raised is decided by the caller.
    /// </summary>
    public delegate void UIDragHandler(IDragDropable target, Vector2 screenPos);
public static event UIDragHandler UIDrag;
    public static void OnUIDrag(IDragDropable target, Vector2 screenPos) => UIDrag?.Invoke(target, screenPos);

    public delegate void UIDropHandler();

    /// <summary>
    /// The end-drag event is named UIEndDrag but is raised through OnEndDrag.
    /// </summary>
    public static event UIDropHandler UIEndDrag;
    
    public static void OnEndDrag() => UIEndDrag?.Invoke();

    /// <summary>
    /// This is a plain Action field, so any class can replace or clear it. OnCancelDrag raises it
    /// only when a handler is assigned, like the other raisers.
    /// </summary>
    public static Action CancelDrag;
    
    public static void OnCancelDrag() => CancelDrag?.Invoke();

    /// <summary>
    /// end defaults to null on both the delegate and the raiser, so OnDrop called with only a start
    /// slot hands listeners a null end slot.
    /// </summary>
    public delegate void DropHandler(ItemSlot start, ItemSlot end = null);
public static event DropHandler Drop;

    public static void OnDrop(ItemSlot start, ItemSlot end = null) => Drop?.Invoke(start, end);

    public static event UIGrabHandler HoverOver;

    public static event UIGrabHandler HoverEnd;
    
    public static void OnHoverOver(ItemSlot slot) => HoverOver?.Invoke(slot);
    
    public static void OnHoverEnd(ItemSlot slot) => HoverEnd?.Invoke(slot);

    //Hotbar Events

    public delegate void EquipItemHandler(ItemProfile item, int slot);
/// <summary>
/// EquipItem carries the item and a slot index, while AfterEquip carries only the item. Neither
/// raiser calls the other.
/// </summary>
public static event EquipItemHandler EquipItem;
    public static void OnEquipItem(ItemProfile item, int slot) => EquipItem?.Invoke(item, slot);
    public delegate void AfterEquipHandler(ItemProfile prof);

    public static event AfterEquipHandler AfterEquip;

    public static void OnAfterEquip(ItemProfile prof) => AfterEquip?.Invoke(prof);

    public delegate void SelectItemHandler(ItemProfile item, int slot, Equipable worldItem = null);
/// <summary>
/// worldItem defaults to null. DeselectHotbarItem and Unequip send only the slot index.
/// </summary>
public static event SelectItemHandler SelectHotbarItem;
    public static event IntSelectHandler DeselectHotbarItem;
    public static event IntSelectHandler Unequip;
    public static void OnSelectHotbarItem(ItemProfile item, int slot, Equipable worldItem = null) => SelectHotbarItem?.Invoke(item, slot, worldItem);
    public static void OnDeselectHotbarItem(int slot) => DeselectHotbarItem?.Invoke(slot);
    public static void OnUnequip(int slot) => Unequip?.Invoke(slot);

    public delegate void ItemStackUpdateHandler(int slot, int current, SlotSource source);
public static event ItemStackUpdateHandler ItemStackUpdate;
    public static void OnItemStackUpdate(int slot, int current, SlotSource source) =>
        ItemStackUpdate?.Invoke(slot, current, source);

    public delegate void ResourceUpdateHandler();
    public static event ResourceUpdateHandler ResourceUpdate;
    public static void OnResourceUpdate() => ResourceUpdate?.Invoke();

    /// <summary>
    /// The event is named CoolDown but its raiser is OnCooldownStart. The skill and float duration
    /// pass through unchanged.
    /// </summary>
    public delegate void CooldownStartHandler(AttackType skill, float duration);
public static event CooldownStartHandler CoolDown;
    public static void OnCooldownStart(AttackType skill, float duration) => CoolDown?.Invoke(skill, duration);

    public static event FloatHandler RollCoolDown;
    public static void OnRollCoolDown(float f) => RollCoolDown?.Invoke(f);
    
    /// <summary>
    /// max comes before current, and both are float, so swapping them compiles silently.
    /// </summary>
    public delegate void HPChangeHandler(float max, float current);
public static event HPChangeHandler HPChange;
    public static void OnHPChange(float max, float current) => HPChange?.Invoke(max, current);

    //Unlock items
    public delegate void ItemHandler(ItemProfile item);
    /// <summary>
    /// ConstructHandler takes a style string, whereas UnlockCosmeticHandler takes int style and
    /// skin values.
    /// </summary>
    public delegate void ConstructHandler(string style);
    public delegate void UnlockCosmeticHandler(CosmeticType t, int style, int skin);
    public static event ItemHandler UnlockItem;

    public static event ConstructHandler UnlockConstruct;

    public static event UnlockCosmeticHandler UnlockCosmetic;

    public static void OnUnlockItem(ItemProfile item) => UnlockItem?.Invoke(item);
    public static void OnUnlockConstruct(string style) => UnlockConstruct?.Invoke(style);

    /// <summary>
    /// Only this raiser gives skin a default of 0; UnlockCosmeticHandler itself declares none.
    /// </summary>
    public static void OnUnlockCosmetic(CosmeticType t, int style, int skin = 0) => UnlockCosmetic?.Invoke(t, style, skin);

    #endregion ui

#region Player

public static event GenericHandler PlayerInWater;
public static void OnPlayerInWater() => PlayerInWater?.Invoke();

/// <summary>
/// SecondaryAbility carries an on/off state, an item profile and an int i, all passed through as
/// given.
/// </summary>
public delegate void SecondaryAbilityHandler(bool state, ItemProfile profile, int i);
public static event SecondaryAbilityHandler SecondaryAbility;
public static void OnSecondaryAbility(bool state, ItemProfile profile, int i) => SecondaryAbility?.Invoke(state, profile, i);

public delegate void SecondaryAbilityFillHandler(float fill);
public static event SecondaryAbilityFillHandler SecondaryAbilityFill;
/// <summary>
/// Raises SecondaryAbilityFill.
/// </summary>
public static void OnSecondaryAbilityFill(float fill) => SecondaryAbilityFill?.Invoke(fill);
    #endregion Player

/// <summary>
/// GlobalFadeChange sends an int through IntSelectHandler. It is separate from the argument-free
/// GlobalFadeBegin and GlobalFadeEnd.
/// </summary>
public static event IntSelectHandler GlobalFadeChange;
    public static void OnGlobalFadeChange(int i) => GlobalFadeChange?.Invoke(i);

    public delegate void StringHandler(string s);
public static event StringHandler PromptActivated;
    public static void OnPromptActivated(string s) => PromptActivated?.Invoke(s);


    public static event Action BackpackUpgraded;
    public static void OnBackPackUpgraded() => BackpackUpgraded?.Invoke();

    public static event Action SaveFileDeleted;
    public static void OnSaveFileDeleted() => SaveFileDeleted?.Invoke();

    public static event Action UIScaleChange;
    public static void OnUIScaleChange() => UIScaleChange?.Invoke();
    /// <summary>
    /// A public static field rather than a property or event. It starts as true, and any class can
    /// change it, which every reader then sees.
    /// </summary>
    public static bool UnsubAfterLoad = true;

    public static event IntSelectHandler WarpTo;
    /// <summary>
    /// This raiser uses the same null-conditional pattern as the others.
    /// </summary>
    public static void OnWarpTo(int warpNum) => WarpTo?.Invoke(warpNum);

    /// <summary>
    /// GameObjectHandler takes an object name string and an upgraded flag, not a GameObject.
    /// </summary>
    public delegate void GameObjectHandler(string objname, bool isupgraded);

    public static event GameObjectHandler UpgradeObject;
    public static void OnUpgradeObject(string objname, bool isupgraded) => UpgradeObject?.Invoke(objname, isupgraded); 

    public delegate void ActivateQuestRepairHandler(Quest_Task task);

    public static event ActivateQuestRepairHandler ActivateQuestRepair;

    public static void OnActivateQuestRepair(Quest_Task task) => ActivateQuestRepair?.Invoke(task);

    // Quest Events
    public delegate void UpdateQuestHandler(string questtitle, int id, Quest_Template.QuestState newstate);

    public static event UpdateQuestHandler UpdateQuest;

    /// <summary>
    /// OnStartQuest raises UpdateQuest and forwards whatever QuestState it is given, so this raiser
    /// carries any state change, not only a start.
    /// </summary>
    public static void OnStartQuest(string questtitle, int id, Quest_Template.QuestState newstate) => UpdateQuest?.Invoke(questtitle, id, newstate);

    public delegate void ActivateQuestHandler(Quest_Template quest, int step);

    public static event ActivateQuestHandler ActivateQuest;

    public static void OnActivateQuest(Quest_Template quest, int step) => ActivateQuest?.Invoke(quest, step);

    public delegate void ActivateQuestLocationHandler(Quest_Task task);

    public static event ActivateQuestLocationHandler ActivateQuestLocation;
    public static void OnActivateQuestLocation(Quest_Task task) => ActivateQuestLocation?.Invoke(task);


    /// <summary>
    /// The repair, location, talk-to and item quest events each have their own delegate type with
    /// the same single Quest_Task parameter, so one handler method can subscribe to any of them.
    /// </summary>
    public delegate void TrackQuestTalkToHandler(Quest_Task task);

    public static event TrackQuestTalkToHandler TrackQuestTalkTo;
    public static void OnTrackQuestTalkTo(Quest_Task task) => TrackQuestTalkTo?.Invoke(task);

    public delegate void ActivateQuestItemHandler(Quest_Task task);

    public static event ActivateQuestItemHandler ActivateQuestItem;
    public static void OnActivateQuestItem(Quest_Task task) => ActivateQuestItem?.Invoke(task);

    public static event InteractionHandler EnemyKilled;
    public static void OnEnemyKilled(Transform enemy) => EnemyKilled?.Invoke(enemy);

    public delegate void UpdateQuestBoardHandler(Quest_Template[] boardquests);

    public static event UpdateQuestBoardHandler UpdateQuestBoard;
    /// <summary>
    /// Arrays are reference types, so a listener that changes elements of boardquests changes the
    /// caller's array as well.
    /// </summary>
    public static void OnUpdateQuestBoard(Quest_Template[] boardquests) => UpdateQuestBoard?.Invoke(boardquests);

    public delegate void InstantlyAddQuestToBoardHandler(Quest_Template quest);

    public static event InstantlyAddQuestToBoardHandler InstantlyAddQuestToBoard;
    public static void OnInstantlyAddQuestToBoard(Quest_Template quest) => InstantlyAddQuestToBoard?.Invoke(quest);

    public delegate void ActivateQuestRewardItemHandler(string rewarditemname);

    public static event ActivateQuestRewardItemHandler ActivateQuestRewardItem;

    public static void OnActivateQuestRewardItem(string rewarditemname) => ActivateQuestRewardItem?.Invoke(rewarditemname);

    public delegate void AddStatHandler(string value, int amount, string prefix);

    public static event AddStatHandler AddStat;

    /// <summary>
    /// prefix defaults to null only on this raiser, so listeners can receive a null prefix.
    /// </summary>
    public static void OnAddStat(string value, int amount, string prefix = null) => AddStat?.Invoke(value, amount, prefix);

    public delegate void TestAchievementHandler(string iD, ulong value);

    public static event TestAchievementHandler TestAchievement;

    /// <summary>
    /// value is a ulong and cannot be negative; the id string is forwarded as given.
    /// </summary>
    public static void OnTestAchievement(string iD, ulong value) => TestAchievement?.Invoke(iD, value);

    public delegate void CollectGarbageHandler();

    /// <summary>
    /// Collect, try-collect and force-collect garbage are three separate events with the same
    /// argument-free shape. Their raisers only notify listeners and do not call the runtime
    /// collector themselves.
    /// </summary>
    public static event CollectGarbageHandler CollectGarbage;

    public static void OnCollectGarbage() => CollectGarbage?.Invoke();

    public delegate void TryCollectGarbageHandler();

    public static event TryCollectGarbageHandler TryCollectGarbage;

    public static void OnTryCollectGarbage() => TryCollectGarbage?.Invoke();

    public delegate void ForceCollectGarbageHandler();

    public static event ForceCollectGarbageHandler ForceCollectGarbage;

    public static void OnForceCollectGarbage() => ForceCollectGarbage?.Invoke();

    public static event Action CharacterCreationStart;

    public static void OnCharacterCreationStart() => CharacterCreationStart?.Invoke();

    /// <summary>
    /// StatusEffectAdded and StatusEffectRemoved share one delegate type. The class tracks no
    /// active effects, so a removal with no earlier add still reaches listeners.
    /// </summary>
    public delegate void StatusEffectDelegate(StatusEffect statusEffect);
    
    public static event StatusEffectDelegate StatusEffectAdded;
    public static void OnStatusEffectAdded(StatusEffect statusEffect) => StatusEffectAdded?.Invoke(statusEffect);
    
    public static event StatusEffectDelegate StatusEffectRemoved;
    public static void OnStatusEffectRemoved(StatusEffect statusEffect) => StatusEffectRemoved?.Invoke(statusEffect);
}
