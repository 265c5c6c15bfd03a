/*
 * Groups Construct and Decoration pieces into the Floor children found under the building,
 * numbering floors by hierarchy order and spacing them 2.5 units apart in height. Placement calls
 * pick a floor index and hand each piece to that Floor, and removing the last construct destroys
 * the building. For fading, HandlePlayerOnFloors turns the player's height into currentFloor plus
 * a modifier, then TellFloorsToFade shows floors up to a computed index and hides the rest; Exit
 * resets currentFloor to -1 and shows everything. The static player fields are shared by every
 * Building, and non-NPC buildings also answer the global save, pre-placed and fade events.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using MackySoft.SerializeReferenceExtensions;
using UnityEngine;

[Serializable]
public class Building : MonoBehaviour
{
    /// <summary>
    /// Shared by every Building: PlayerFloorModifer writes it from the roof sphere cast, Exit
    /// clears it, and TellFloorsToFade reads it for whichever building is fading.
    /// </summary>
    public static bool playerUnderRoof = false;
    public int currentFloor = -1;
    /// <summary>
    /// Both statics hold the floor and modifier from the most recent HandlePlayerOnFloors call on
    /// any building.
    /// </summary>
    public static int playerFloorLevel = 0;
    public static int playerFloorModifier = 0;
    /// <summary>
    /// Added to the player's relative height before it is divided into floors, so 2.45 units up
    /// counts as floor 1 because (2.45 + 0.1) / 2.5 = 1.02.
    /// </summary>
    public static float floorHeightMargin = 0.1f;
    /// <summary>
    /// Height above the current floor's base at or above which a grounded player under a roof gets
    /// modifier 1, so the floor above is previewed.
    /// </summary>
    public float stairY = 1.0f;

    public Transform[] floorContainers;

    [SerializeField]
    Floor[] _floorManagers;

    public Floor[] floorManagers
    {
        get { return _floorManagers; }
        private set { _floorManagers = value; }
    }

    private int floorsToShow = 0;

    /// <summary>
    /// Fixed at four entries whatever the number of Floor children; SetUp fills them 2.5 apart,
    /// e.g. a building at y = 10 gets 10, 12.5, 15, 17.5 absolute and 0, 2.5, 5, 7.5 relative.
    /// </summary>
    public float[] floorHeightAbs = new float[4];
    public float[] floorHeightRel = new float[4];

    public bool npcOwned = false;

    public static bool _globalFadeInUse = false;
    public static bool globalFadeInUse
    {
        get { return _globalFadeInUse; }
        set { _globalFadeInUse = value; }
    }

    private static int _globalFadeLevel = 4;
    public static int globalFadeLevel
    {
        get { return _globalFadeLevel; }
        // Values outside 0 to 4 are pinned to the nearest end, so assigning 7 stores 4 and
        // assigning -2 stores 0.
        set { _globalFadeLevel = Mathf.Clamp(value, 0, 4); }
    }
    /// <summary>
    /// Any value above zero makes CheckForAnyOccludedChild fade with start 1 instead of 6, hiding
    /// every floor above currentFloor.
    /// </summary>
    public int occludedObjects = 0;

    public int floorA;
    public int floorB;
    public float result;
    /// <summary>
    /// Written on each GetPlayerRelativeHeight call so the last measurement can be read in the
    /// Inspector.
    /// </summary>
    public float playerHeightAbs;
    public float playerHeightRel;
    public float playerHeighAsFloorFloat;
    public int playerHeighAsFloorInt;
    public bool dbMSG;

    [SerializeField]
    public bool prePlaced = false;

    /// <summary>
    /// Starts from the parent, so a Building on piece itself is never returned; the nearest
    /// ancestor that has one wins, and null comes back once the root is passed.
    /// </summary>
    public static Building GetBuildingParent(Transform piece)
    {
        // Does this transform have its own Building upwards in the Hierarchy?
        Transform checkingDirection = piece.parent;
        // Unity's bool conversion on Transform is false once parent is null at the hierarchy root,
        // which ends the walk.
        while (checkingDirection)
        {
            if (checkingDirection.TryGetComponent(out Building b))
            {
                return b;
            }
            checkingDirection = checkingDirection.parent;
        }
        return null;
    }

    /// <summary>
    /// NPC-owned buildings skip the three event subscriptions, so they are never saved, never
    /// removed by the pre-placed check and never faded by the Fade event, but they still get their
    /// floors set up.
    /// </summary>
    private void Awake()
    {
        if (!npcOwned)
        {
            EventHandler.SaveBuilding += SaveData;
            EventHandler.PrePlacedCheck += PrePlacedCheck;
            EventHandler.Fade += CheckForAnyOccludedChild;
        }
        SetUp();
    }
    /// <summary>
    /// Floor indices follow the order GetComponentsInChildren returns, so reordering Floor children
    /// in the hierarchy renumbers them; currentFloor -1 marks the player as not inside.
    /// </summary>
    public void SetUp()
    {
        currentFloor = -1;
        floorManagers = GetComponentsInChildren<Floor>();
        foreach (int i in Enumerable.Range(0, floorManagers.Length))
        {
            floorManagers[i].SetBuilding(this);
            floorManagers[i].SetFloorNum(i);
        }
        foreach (int i in Enumerable.Range(0, floorHeightAbs.Length))
        {
            floorHeightAbs[i] = transform.position.y + i * 2.5f;
            floorHeightRel[i] = i * 2.5f;
        }
    }

    private void OnBecameVisible()
    {
        EventHandler.FadeToggle += GlobalFadeOverride;
    }
    private void OnBecameInvisible()
    {
        EventHandler.FadeToggle -= GlobalFadeOverride;
    }

    /// <summary>
    /// Mirrors Awake's subscriptions, so the static events stop calling into a destroyed building.
    /// </summary>
    private void OnDestroy()
    {
        if (!npcOwned)
        {
            EventHandler.SaveBuilding -= SaveData;
            EventHandler.PrePlacedCheck -= PrePlacedCheck;
            EventHandler.Fade -= CheckForAnyOccludedChild;
        }
    }
    #region Controller
    /// <summary>
    /// f must be a valid floorManagers index; the piece is registered with that Floor first, and
    /// then PlaceDown runs with its current style. NPC-owned buildings accept nothing.
    /// </summary>
    public void AddToFloor(int f, Construct c, bool playEffects = true)
    {
        if (npcOwned)
        {
            return;
        }

        c.building = this;
        floorManagers[f].AddConstructToFloor(c, playEffects);
        c.PlaceDown(c.currentStyle, playEffects);
    }

    /// <summary>
    /// Chooses a floor relative to target t from the static closestConnectionPoint, where floorAdd
    /// 1 means above. With 4 floors: t on 1 placing above gives floor 2; t on 2 placing above puts
    /// a roof-level piece on 3 but destroys any other piece; t on 3 placing above keeps a
    /// roof-level piece on 3.
    /// </summary>
    public void AddToFloor(Construct t, Construct c, bool playEffects = true)
    {
        if (npcOwned)
        {
            return;
        }
        bool placingAbove = Construct.closestConnectionPoint.floorAdd == 1;
        // This is true when the floor above t would be past the last floor, for example t on
        // floor 3 of 4 with placingAbove set.
        bool aboveFirstFloor = (placingAbove && t.floorNum + 1 >= floorManagers.Length) ? true : false;
        // True when the chosen floor would be the last one, e.g. t on floor 3 of 4 not placing
        // above, or t on floor 2 placing above; only roof-level pieces may go there.
        bool belowTopFloor = (!placingAbove && t.floorNum == floorManagers.Length - 1 || placingAbove && t.floorNum + 1 == floorManagers.Length - 1) ? true : false;
        int floorPlace = t.floorNum;
        if (c.buildSettings.placeOnRoofLevel)
        {
            floorPlace = aboveFirstFloor ? floorPlace : placingAbove ? floorPlace + 1 : floorPlace;
        }
        else
        {
            if (aboveFirstFloor || belowTopFloor)
            {
                // A piece that can't go on the chosen floor is destroyed rather than placed.
                Destroy(c.gameObject);
                return;
            }
            floorPlace = placingAbove ? floorPlace + 1 : floorPlace;
        }
        c.floorNum = floorPlace;
        AddToFloor(c.floorNum, c, playEffects);
    }

    /// <summary>
    /// Decorations simply take the target construct's floor, with no above or below logic.
    /// </summary>
    public void AddtoFloor(Construct t, Decoration d, bool playEffects = true)
    {
        if (npcOwned)
        {
            return;
        }
        d.floorNum = t.floorNum;
        d.building = this;
        floorManagers[t.floorNum].AddDecorationToFloor(d, playEffects);
    }

    public void AddDecorationToFloor(int f, Decoration d, bool playEffects = true)
    {
        if (npcOwned)
        {
            return;
        }
        d.floorNum = f;
        d.building = this;
        floorManagers[f].AddDecorationToFloor(d, playEffects);
    }

    public bool CheckForRoofObject(Construct c)
    {
        var roofLayer = Construct.roofLayers;
        return (c.constructType & roofLayer) != 0;
    }

    /// <summary>
    /// Decorations don't count toward emptiness: once every Floor has no constructs, the whole
    /// building object is destroyed even if decorations remain.
    /// </summary>
    public void RemoveFromFloor(int f, Construct c)
    {
        if (npcOwned)
        {
            return;
        }
        if (floorManagers[f].constructs.Contains(c))
        {
            floorManagers[f].constructs.Remove(c);
        }
        if (BuildingEmpty())
        {
            Destroy(gameObject);
        }
    }

    bool BuildingEmpty()
    {
        foreach (Floor floor in floorManagers)
        {
            if (floor.constructs.Count > 0)
            {
                return false;
            }
        }
        return true;
    }

    #endregion
    #region Floor/Ceiling Fade
    public void Enter()
    {
        StopAllCoroutines();
    }
    /// <summary>
    /// Order matters: currentFloor is set first because PlayerFloorModifer measures height from
    /// that floor and TellFloorsToFade counts from it. Example: currentFloor 1 under a roof,
    /// grounded and stairY up, gives mod 1, so floors 0 to 2 show with floor 2 as preview.
    /// </summary>
    public void HandlePlayerOnFloors()
    {
        // Find the player's current floor
        currentFloor = FindPlayerCurrentFloor(floorHeightMargin);

        // Find what level of floor we are on
        int mod = PlayerFloorModifer();
        TellFloorsToFade(1, mod, FadeSource.Default);
        playerFloorLevel = currentFloor;
        playerFloorModifier = mod;
    }

    /// <summary>
    /// Player height above floor f's base (building y + f × 2.5), clamped at zero. Example:
    /// building y 10, player y 16 and f 0 give 6, that is 2.4 floors or 2 whole floors.
    /// </summary>
    private float GetPlayerRelativeHeight(int f = 0)
    {
        float floorHeight = transform.position.y + f * 2.5f;
        float playerHeight = PlayerInfo.player.transform.position.y - floorHeight;
        if (playerHeight < 0)
        { playerHeight = 0; }
        playerHeightAbs = PlayerInfo.player.transform.position.y;
        playerHeightRel = playerHeight;
        playerHeighAsFloorFloat = playerHeight / 2.5f;
        playerHeighAsFloorInt = (int)(playerHeight / 2.5f);
        return playerHeight;
    }

    /// <summary>
    /// The int cast rounds down, so only the margin lets a player slightly below a floor's level
    /// count as standing on it.
    /// </summary>
    public int FindPlayerCurrentFloor(float margin)
    {
        float pHeight = GetPlayerRelativeHeight(0);
        return (int)((pHeight + margin) / 2.5f);
    }
    /// <summary>
    /// Equal to the clamp only when pHeight already lies inside the range, e.g. floor 1 with margin
    /// 0.1 accepts heights from 2.4 to 2.6.
    /// </summary>
    public bool PlayerAlmostAtFloor(int floor, float margin)
    {
        float pHeight = GetPlayerRelativeHeight(0);
        float f = floor * 2.5f;
        return pHeight == Mathf.Clamp(pHeight, f - margin, f + margin);
    }
    /// <summary>
    /// Also refreshes the static playerUnderRoof. Returns 5 with no roof overhead, which with start
    /// 1 shows floors up to currentFloor + 5; 1 when grounded, inside a building and at least
    /// stairY above the current floor; otherwise 0.
    /// </summary>
    int PlayerFloorModifer()
    {
        playerUnderRoof = CheckForRoofAbovePlayer();
        if (!playerUnderRoof)
        {
            return 5;
        }
        else if (PlayerInfo.grounded && PlayerInfo.currentBuilding && GetPlayerRelativeHeight(currentFloor) >= stairY)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Casts a sphere of radius 0.25 straight up for 25 units, starting 1.5 units above the
    /// player's position and limited to construct layers.
    /// </summary>
    bool CheckForRoofAbovePlayer()
    {
        // First, raycast upwards to determine if there is any roof above the player
        Ray r = new Ray
        {
            origin = PlayerInfo.player.transform.position + Vector3.up * 1.5f,
            direction = Vector3.up
        };

        RaycastHit[] hits = Physics.SphereCastAll(r, 0.25f, 25f, BuildSettings.constructLayers);
        foreach (RaycastHit h in hits)
        {
            // Roof detection rests on collider names: a hit counts only if its name contains one
            // of these four words.
            if (h.collider.name.Contains("Ceiling") || h.collider.name.Contains("Hatch") || h.collider.name.Contains("Roof") || h.collider.name.Contains("Skylight"))
            {
                return true;
            }
        }
        return false;
    }

    void GlobalFadeOverride(bool b)
    {
    }
    /// <summary>
    /// Handles the global Fade event. With currentFloor at -1, as SetUp and Exit leave it, start 1
    /// gives floorsToShow -1 so every floor hides, while start 6 gives 4 so floors 0 to 3 show.
    /// </summary>
    void CheckForAnyOccludedChild()
    {
        // The player's building is faded by HandlePlayerOnFloors alone.
        if (PlayerInfo.currentBuilding == this)
        {
            return;
        }
        if (occludedObjects > 0)
        {
            if (dbMSG)
            {
                Debug.LogFormat("{0}: TellFloorFade(1,0,AboveOff)", name);
            }
            TellFloorsToFade(1, 0, FadeSource.AboveOff);
            return;
        }
        if (dbMSG)
        {
            Debug.LogFormat("{0}: TellFloorFade(6,0,AboveOff)", name);
        }
        TellFloorsToFade(6, 0, FadeSource.AboveOff);
    }
    /// <summary>
    /// Floors with an index up to currentFloor + start + mod - 1 get the opaque value and the rest
    /// get the invisible one. Example: currentFloor 0, start 1 and mod 5 give 5, so a four-floor
    /// building shows fully.
    /// </summary>
    void TellFloorsToFade(int floorFadeStart, int mod, FadeSource source)
    {
        if (dbMSG)
        {
            Debug.LogFormat("Building '{0}' is fading: Start: {1} | Mod:{2} | Source: {3}", name, floorFadeStart, mod, source);
        }

        floorsToShow = currentFloor + (floorFadeStart + mod - 1);

        for (int i = 0; i < floorManagers.Length; i++)
        {

            bool floorAbove = i <= floorsToShow;
            float value = floorAbove ? Construct.opaqueValue : Construct.invisibleValue;
            // Only the floor directly above the current one is marked as a preview, and only when
            // mod is 1.
            bool preview = (mod == 1) && i == (currentFloor + mod);

            // FadeSource values are combined with |=, so several reasons can apply to one floor;
            // this set and the one built after it go to FadeFloor together with value.
            FadeSource opaqueSource = FadeSource.None;
            if (i < currentFloor) opaqueSource |= FadeSource.Below;
            if (i == currentFloor) opaqueSource |= FadeSource.Default;
            if (!playerUnderRoof && PlayerInfo.currentBuilding) opaqueSource |= FadeSource.ShowRoof;
            if (preview) opaqueSource |= FadeSource.Preview;
            if (i > currentFloor && playerUnderRoof && PlayerInfo.currentBuilding == this) opaqueSource |= FadeSource.AboveOff;
            FadeSource invistSource = FadeSource.None;
            if (i >= currentFloor) invistSource |= FadeSource.Below;
            invistSource |= (playerUnderRoof || PlayerInfo.playerState == States.Building) ? FadeSource.Default : FadeSource.None;
            invistSource |= ((i > currentFloor + mod) && playerUnderRoof && PlayerInfo.currentBuilding == this) ? FadeSource.None : FadeSource.ShowRoof;
            invistSource |= (i > currentFloor && mod == 1) ? FadeSource.None : FadeSource.AboveOff;
            floorManagers[i].FadeFloor(value, opaqueSource, invistSource);
        }
    }
    /// <summary>
    /// Also resets the shared playerUnderRoof, which every building reads on its next fade until
    /// PlayerFloorModifer runs again.
    /// </summary>
    public void Exit()
    {
        // Take the building that we are entering and set to fade out.
        currentFloor = -1;
        for (int i = 0; i < floorManagers.Length; i++)
        {
            floorManagers[i].FadeFloor(Construct.opaqueValue, FadeSource.Default, FadeSource.All);
        }
        playerUnderRoof = false;
    }

    /// <summary>
    /// Re-issues the target to every floor each frame until StillFading finds that all floors'
    /// targetFade match it exactly.
    /// </summary>
    IEnumerator FadeOverTime(float target)
    {
        while (StillFading(target))
        {
            for (int i = 0; i < floorManagers.Length; i++)
                floorManagers[i].FadeFloor(target, FadeSource.Default, FadeSource.All);
            yield return null;
        }
    }
    bool StillFading(float target)
    {
        foreach (Floor floor in floorManagers)
        {
            if (floor.targetFade != target)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Only floor 0 is searched, and a Farm counts as well as a Foundation; floorManagers must hold
    /// at least one Floor.
    /// </summary>
    public bool HasAnyFoundation()
    {
        foreach (Construct c in floorManagers[0].constructs)
        {
            var foundation = ConstructType.Foundation | ConstructType.Farm;
            if ((c.constructType & foundation) != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts only the direct children of each Floor transform, not deeper descendants.
    /// </summary>
    public int GetTotalChildCount()
    {
        int count = 0;
        foreach (var floor in floorManagers)
        {
            count += floor.transform.childCount;
        }
        return count;
    }
    void TestBuildingCombine(Building a, Building b)
    {
        CombineBuildings(a, b);
    }
    public static void CombineBuildings(Building a, Building b)
    {
        // The building with more children survives and a tie keeps a; e.g. a with 10 and b with 12
        // keeps b and destroys a.
        Building buildingToKeep = a.GetTotalChildCount() >= b.GetTotalChildCount() ? a : b;
        Building buildingToAbsorb = buildingToKeep == a ? b : a;
        buildingToKeep.CombineBuilding(buildingToAbsorb);
    }
    /// <summary>
    /// Walks this building's floor count and reads the same index on the absorbed building, so that
    /// building needs at least as many floors. Pieces move over without effects, and then the
    /// absorbed object is destroyed.
    /// </summary>
    public void CombineBuilding(Building buildingToAbsorb)
    {
        if (buildingToAbsorb == this)
        {
            return;
        }
        for (int i = 0; i < floorManagers.Length; i++)
        {
            foreach (Construct c in buildingToAbsorb.floorManagers[i].constructs)
            {
                AddToFloor(i, c, false);
            }
            foreach (Decoration d in buildingToAbsorb.floorManagers[i].decorations)
            {
                AddDecorationToFloor(i, d, false);
            }
        }
        Destroy(buildingToAbsorb.gameObject);
    }

    #endregion
    #region Serialization
    public override string ToString()
    {
        // The header shows the position to one decimal, followed by one line per Floor in index
        // order.
        string n = "----- Building (x:{0}, y:{1}, z:{2}) -----\n";
        string k = string.Format(n, transform.position.x.ToString("F1"), transform.position.y.ToString("F1"), transform.position.z.ToString("F1"));
        foreach (Floor floor in floorManagers)
        {
            k += string.Format("{0} \n", floor.ToString());
        }
        return k;
    }

    void PrePlacedCheck()
    {
        if (prePlaced)
        {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Pushes this building's snapshot into the shared SaveManager.builtStructures list, with
    /// savedFloors added in floor index order as in GetBuildingSaveData.
    /// </summary>
    void SaveData()
    {
        BuildingSaveData s = new BuildingSaveData(transform);
        foreach (Floor f in floorManagers)
        {
            s.savedFloors.Add(f.GetFloorSavedData());
        }
        SaveManager.builtStructures.Add(s);
    }

    /// <summary>
    /// Builds the same snapshot as SaveData but returns it instead of storing it.
    /// </summary>
    public BuildingSaveData GetBuildingSaveData()
    {
        BuildingSaveData s = new BuildingSaveData(transform);
        foreach (Floor f in floorManagers)
        {
            s.savedFloors.Add(f.GetFloorSavedData());
        }
        return s;
    }
    #endregion
    void OnDrawGizmosSelected()
    {
        
    }
}
