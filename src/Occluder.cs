/*
 * Fades a group of child mesh renderers between opacity levels, driven by a bit-flag set of fade
 * sources where the highest set bit wins. While its renderer is visible the component listens to
 * EventHandler: Occlude decides from the player's position and a fixed diagonal direction whether
 * the Occlude source is set, and Fade maps the current sources to a value through GetFadeValue and
 * steps each renderer toward it at fadeSpeed per second. The stepping goes either through parallel
 * per-renderer arrays pushed to cheddarHighlight, or through per-material instances. SetUp must
 * run first, from Start, to collect the renderers and size those arrays. Each occluding instance
 * is also counted on its building's occludedObjects, which other instances of the same building
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Occluder : MonoBehaviour
{
    /// <summary>
    /// When set, occlusion is skipped for objects whose pO.floorNum is 0 while the player is
    /// outside every building.
    /// </summary>
    [SerializeField] private bool showOnFirstFloor = true;
    [SerializeField]
    private bool useMatPropBlocks = true;
    [SerializeField]
    public float fadeSpeed = 2f;
    /// <summary>
    /// A value of 0 or less makes HalfFade fall back to Construct.obstructedValue.
    /// </summary>
    [SerializeField] [Range(0, 1)] public float _halfFade;
    /// <summary>
    /// Zero disables the distance test in WithinDistance, which then always passes and leaves
    /// distanceScore untouched.
    /// </summary>
    [SerializeField] private int _interactDistance = 1;
    [SerializeField] private int interactionAngle = 90;
    /// <summary>
    /// Aggregate fade level, stepped toward the raw fade value once per Fade call, separately from
    /// the per-renderer values.
    /// </summary>
    [SerializeField] [Range(0, 1)] private float _alpha;
    [SerializeField] private bool showHalfFadeExlusionsFirstFloor;
    /// <summary>
    /// When set, occlusion is skipped while the player is inside a building on the floor given by
    /// pO.floorNum.
    /// </summary>
    [SerializeField] private bool ignoreInBuildingOcclusion;
    [SerializeField] private bool interactableWhileHalfFaderdInEditMode = false;
    /// <summary>
    /// Chooses OccludeViaAggregates (distance and angle from the transform) over
    /// OccludeViaBoundsCheck (bounds and building rules).
    /// </summary>
    [SerializeField] private bool aggregateCheck = false;
    /// <summary>
    /// Renderers that are held opaque instead of half-faded when the player is outside and
    /// pO.floorNum is 0, or inside on the same floor.
    /// </summary>
    [SerializeField] public List<MeshRenderer> halfFadeExclusions;
    /// <summary>
    /// Objects that are active only while the fade value equals Construct.opaqueValue.
    /// </summary>
    [SerializeField] protected List<GameObject> nonFadeableObjects;
    /// <summary>
    /// Objects shown only when the player's floor matches pO.floorNum; HandleLightActivation
    /// updates them on every property-block fade.
    /// </summary>
    [SerializeField] protected GameObject[] showOnlyWhenOnSameLevel;
    public OcclusionMethod method;
    public MeshFilter testFiler;
    /// <summary>
    /// Whether this instance currently counts in pO.building.occludedObjects; it keeps each
    /// increment paired with exactly one decrement.
    /// </summary>
    private bool occluded;
    /// <summary>
    /// Runs from 0 at the interaction distance to 1 at zero distance; only written when the
    /// distance test actually runs.
    /// </summary>
    [SerializeField] [Range(0, 1)] private float distanceScore;
    /// <summary>
    /// Runs from 0 at the test angle to 1 when aligned with the reference direction; totalAggregate
    /// adds it to distanceScore.
    /// </summary>
    [SerializeField] [Range(0, 1)] private float angleScore;
    /// <summary>
    /// Written in Fade when Global is the highest source: opaque for floors at or below the global
    /// fade level, invisible above it.
    /// </summary>
    public float target = -1;
    /// <summary>
    /// Previous frame's alpha, compared with the new alpha to find the frame a fade arrives at or
    /// leaves its value.
    /// </summary>
    private float alphaLastFrame = -1;
    /// <summary>
    /// Compacted in SetUp to drop null entries; matched against the handler's occludersThisFrame
    /// and the collider the player stands on.
    /// </summary>
    public Collider[] occlusionColliders;
    /// <summary>
    /// Every per-renderer array below is indexed the same way as this one and sized from it in
    /// SetUp.
    /// </summary>
    [SerializeField] private MeshRenderer[] _meshRenderers;
    /// <summary>
    /// Per-renderer dither after this frame's step, which is the value pushed to cheddarHighlight.
    /// </summary>
    [SerializeField] [Range(0, 1)] private float[] alphaVals;
    /// <summary>
    /// Per-renderer target chosen in SetDitherValue, after exclusions and the stood-on rule.
    /// </summary>
    [SerializeField] [Range(0, 1)] private float[] alphaTargets;
    /// <summary>
    /// Per-renderer dither before this frame's step; SetMaterialPropertyBlocks skips renderers
    /// whose pre-step value already equals the target.
    /// </summary>
    private float[] curDitherVals;
    public bool debugDither;
    /// <summary>
    /// One block per renderer, created only when useMatPropBlocks is set.
    /// </summary>
    private MaterialPropertyBlock[] matPropBlocks;
    /// <summary>
    /// Bit flags of active fade reasons; GetMSB picks the highest set bit, so a higher-valued
    /// FadeSource overrides every lower one.
    /// </summary>
    public FadeSource fadeSource;
    public PlaceableObject pO;
    public bool toggleKeyword;
    public MeshRenderer mainRenderer;
    /// <summary>
    /// True on a frame when alpha arrives at or leaves the fade value, and on every property-block
    /// frame where a half-fade exclusion applies; Fade then calls pO.CheckLayer.
    /// </summary>
    private bool changeInteractorState;
    public bool ignoreGroundLevel;
    public bool ignoreIndoor;
    public bool constructConditions;
    private bool withinDistance;
    private bool withinAngle;
    private float distance;
    private Vector3 direction;
    private Vector3 fwdV3;
    private Vector2 fwd;
    private Vector2 dir;
    private float curAngle;
    /// <summary>
    /// Cached natural log of 2, used by GetMSB to turn Mathf.Log into a base-2 logarithm.
    /// </summary>
    private static float log2 = Mathf.Log(2);
    private bool skipOcclusion;
    private bool withinZoneAngle;
    private Vector3 mainPos;
    /// <summary>
    /// Top of the main renderer's bounds raised by maxYHeightBuffer; WithinOcclusionZone compares
    /// the player's height against it.
    /// </summary>
    private float maxY;
    public bool groundLevelFade;
    public bool totalBuildingFade;
    private bool isOnFirstFloor;
    private bool excludeHalfFadeOutside;
    private bool excludeHalfOnLevel;
    private bool shouldExcludeHalfFade;
    private bool usingHalfFadeDither;
    private float targetAlpha;
    private float curMatDitherValue;
    private Material curMat;
    private bool useDither;
    private bool useAlpha;
    private int floorMod;
    private bool playerIsOnFloor;
    private bool activateGroundLevel;
    private bool result;
    /// <summary>
    /// False when there is no main renderer, so callers need no null check.
    /// </summary>
    public bool OccluderIsVisible
    {
        get
        {
            if (!mainRenderer) return false;
            return mainRenderer.isVisible;
        }
    }
    public float alpha
    {
        get { return _alpha; }
        private set { _alpha = value; }
    }

    /// <summary>
    /// One dither value per renderer read back from the property blocks, or an empty array when
    /// blocks are disabled or not yet created; both arrays are sized from the renderer count in
    /// SetUp.
    /// </summary>
    private float[] CurValues
    {
        get
        {
            if(matPropBlocks == null || matPropBlocks.Length == 0 || !useMatPropBlocks)
            {
                return new float[0];
            }
            float[] vals = new float[_meshRenderers.Length];
            for(int i = 0; i < vals.Length; i++)
            {
                vals[i] = matPropBlocks[i].GetFloat(dithering);
            }
            return vals;
        }
    }

    /// <summary>
    /// True if any occlusion collider appears in this frame's occluder set of the handler; false
    /// when no handler instance exists.
    /// </summary>
    public bool detected
    {
        get
        {
            if (!PlayerOcclusionHandler.instance) return false;
            foreach (Collider c in occlusionColliders)
            {
                if (PlayerOcclusionHandler.instance.occludersThisFrame.Contains(c))
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// False when no PlayerOcclusionHandler instance exists; otherwise tests membership by
    /// reference in its occluders collection.
    /// </summary>
    public bool isOccluder
    {
        get
        {
            return PlayerOcclusionHandler.instance && PlayerOcclusionHandler.instance.occluders.Contains(this);
        }
    }

    public bool isUnoccluder
    {
        get
        {
            return PlayerOcclusionHandler.instance && PlayerOcclusionHandler.instance.unoccluders.Contains(this);
        }
    }

    /// <summary>
    /// Substrings searched in the GameObject name once in SetUp; the resulting flags drive the
    /// ceiling, hatch, roof and trunk rules.
    /// </summary>
    private const string ceiling = "Ceiling";
    private const string hatch = "Hatch";
    private const string roof = "Roof";
    private const string trunk = "Trunk";
    /// <summary>
    /// Shader property names; a renderer is faded only if one of its materials has one of them.
    /// </summary>
    private const string dithering = "_Dithering";
    private const string matalpha = "_Alpha";
    private int msb;
    private bool atLvl;
    private bool isCeiling;
    private bool playerIsOnRoof;
    private bool sameBuilding;
    private bool nameContainsTrunk;
    private bool nameContainsRoof;
    private bool nameContainsCeiling;
    private bool nameContainsHatch;
    private List<Material>[] sharedMaterials;
    private List<Material>[] materials;
    public bool debugOcclude;
    public bool debugOccludeCall;
    public float maxYHeightBuffer;
    public bool debugThing;
    public MeshRenderer[] meshRenderers
    {
        get
        {
            return _meshRenderers;
        }
        private set
        {
            _meshRenderers = value;
        }
    }
    /// <summary>
    /// The configured half-fade level, or the obstructed value when _halfFade is 0 or less.
    /// </summary>
    public float HalfFade
    {
        get
        {
            return _halfFade <= 0 ? Construct.obstructedValue : _halfFade;
        }
    }
    public bool hasHalfFade;
    public bool DEBUG;

    public float totalAggregate
    {
        get { return distanceScore + angleScore; }
    }

    /// <summary>
    /// Exact float comparison; it works because MoveTowards lands exactly on its target instead of
    /// approaching it asymptotically.
    /// </summary>
    public bool isAtTarget { get { return alpha == GetFadeValue(fadeSource); ; } }
    /// <summary>
    /// Subscribing only while visible means off-screen occluders get no Occlude or Fade events and
    /// keep their last fade state.
    /// </summary>
    private void OnBecameVisible() { Subscribe(); }
    private void OnBecameInvisible() { Unsubscribe(); }
    private void OnDisable() { Unsubscribe(); }
    private void Start() { SetUp(); }
    /// <summary>
    /// If this instance still holds the Occlude source it may still be counted on its building, so
    /// the count is released before the object goes away.
    /// </summary>
    private void OnDestroy()
    {
        if (pO && SourceContains(FadeSource.Occlude))
            TrackOcclusionInBuilding(false);
        Unsubscribe();
    }

    public void Subscribe()
    {
        EventHandler.Occlude += Occlude;
        EventHandler.Fade += Fade;
        EventHandler.GlobalFadeBegin += BeginGlobalFade;
        EventHandler.GlobalFadeEnd += EndGlobalFade;
    }

    public void Unsubscribe()
    {
        EventHandler.Occlude -= Occlude;
        EventHandler.Fade -= Fade;
        EventHandler.GlobalFadeBegin -= BeginGlobalFade;
        EventHandler.GlobalFadeEnd -= EndGlobalFade;
    }

    /// <summary>
    /// Entry point for the Occlude event; the angle is the half-width in degrees around the fixed
    /// reference direction, and 0 disables the angle test.
    /// </summary>
    public void Occlude(float angle)
    {
        if (aggregateCheck) OccludeViaAggregates(angle);
        else OccludeViaBoundsCheck(angle);
    }

    /// <summary>
    /// Updates the building count and the Occlude source from the occlusion zone test. Objects with
    /// no pO or an ignore condition are uncounted and cleared first; otherwise the zone result sets
    /// the count, and the source depends on whether the player is in the same building.
    /// </summary>
    public void OccludeViaBoundsCheck(float angle)
    {
        if (debugOccludeCall)
            Debug.Log("OccViaBndChk");
        if (IgnoreOcclusionCheck())
        {
            if (debugOcclude)
            {
                Debug.Log("Ignore Occlusion Check, removing occlude flag");
            }
            // The count is released before returning so an ignored object cannot leave its
            // building's occludedObjects too high.
            TrackOcclusionInBuilding(false);
            RemoveFadeSource(FadeSource.Occlude);
            return;
        }
        
        // Cached in a field because both the building count and the branches below read it.
        withinZoneAngle = WithinOcclusionZone(angle);

        if (withinZoneAngle)
        {
            TrackOcclusionInBuilding(true);
        }
        else
        {
            TrackOcclusionInBuilding(false);
        }

        if(pO)
        {
            // Player outside this building: ground-floor objects fade only if they are in the
            // zone, while upper floors fade whenever any object of the same building is counted.
            // For example, one ground wall in the zone raises occludedObjects to 1 and every
            // upper-floor object then gets Occlude; the count reflects only the occluders already
            // handled this frame.
            if(!PlayerInfo.currentBuilding || PlayerInfo.currentBuilding != pO.building)
            {
                groundLevelFade = pO.floorNum == 0 && withinZoneAngle;
                totalBuildingFade = pO.floorNum != 0 && pO.building.occludedObjects > 0;
                if(groundLevelFade || totalBuildingFade)
                {
                    AddFadeSource(FadeSource.Occlude);
                }
                else
                {
                    RemoveFadeSource(FadeSource.Occlude);
                }
            }
            else if(PlayerInfo.currentBuilding && PlayerInfo.currentBuilding == pO.building)
            {
                if(withinZoneAngle)
                {
                    if(debugOcclude)
                        Debug.Log("AddingOcclude");
                    AddFadeSource(FadeSource.Occlude);
                }
                else
                {
                    if (debugOcclude)
                        Debug.Log("remove Occlude");
                    RemoveFadeSource(FadeSource.Occlude);
                }
            }
            else if(!PlayerInfo.currentBuilding)
            {
                if (withinZoneAngle)
                {
                    AddFadeSource(FadeSource.Occlude);
                }
                else
                {
                    RemoveFadeSource(FadeSource.Occlude);
                }
            }
        }
    }

    /// <summary>
    /// Tests the bounds' minimum corner: it must lie within the facing angle, the player's x and z
    /// must exceed the corner's, and the player's y must be below maxY minus 1.2. For example, with
    /// min (0,0,0), max y 3 and no buffer, a player at (2,1,5) passes because 1 &lt; 1.8, while one
    /// at y 2 fails.
    /// </summary>
    private bool WithinOcclusionZone(float angle)
    {
        Transform t = Singleton<Player>.Instance.transform;
        
        Vector3 playerPosition = t.position;
        Bounds test = mainRenderer.bounds;
        mainPos = test.min;

        maxY = test.max.y + maxYHeightBuffer;

        if (WithinFacingAngle(t, mainPos, angle))
        {
            bool between = this.mainPos.x < playerPosition.x;
            bool above = playerPosition.y < maxY - 1.2f;
            bool behind = this.mainPos.z < playerPosition.z;
            if (between && above && behind)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Always true without pO. Otherwise it also stores each condition in a public flag, so the
    /// reason for skipping can be seen in the inspector.
    /// </summary>
    private bool IgnoreOcclusionCheck()
    {
        if(!pO)
        {
            return true;
        }
        ignoreGroundLevel = pO && !PlayerInfo.currentBuilding && pO.floorNum == 0 && showOnFirstFloor;
        ignoreIndoor = ignoreInBuildingOcclusion && PlayerInfo.currentBuilding && Building.playerFloorLevel == pO.floorNum;
        constructConditions = pO ? ConstructShouldNotOcclude() : false;
        skipOcclusion = ignoreIndoor || ignoreGroundLevel || constructConditions;
        if (skipOcclusion)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Outside any building this never skips. Inside, floors below the player are skipped, and on
    /// the player's own floor objects whose name contains Ceiling or Hatch are skipped.
    /// </summary>
    private bool ConstructShouldNotOcclude()
    {
        if (!PlayerInfo.currentBuilding)
        {
            return false;
        }
        if (pO.floorNum < Building.playerFloorLevel)
        {
            return true;
        }
        if (pO.floorNum == Building.playerFloorLevel)
        {
            if (nameContainsCeiling || nameContainsHatch)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the transform position instead of the bounds, and never touches the building count.
    /// </summary>
    public void OccludeViaAggregates(float angle)
    {
        Transform t = Singleton<Player>.Instance.transform;

        withinDistance = WithinDistance(t);
        withinAngle = WithinFacingAngle(t, transform.position, angle);
        if (withinDistance && withinAngle)
        {
            AddFadeSource(FadeSource.Occlude);
        }
        else
        {
            RemoveFadeSource(FadeSource.Occlude);
        }
    }

    /// <summary>
    /// Distance is measured between the two transform positions; for example, with an interaction
    /// distance of 4 and a distance of 1, distanceScore is 0.75 and the test passes because 1 &lt;
    /// 4.
    /// </summary>
    private bool WithinDistance(Transform t)
    {
        if (_interactDistance == 0)
        {
            return true;
        }
        distance = Vector3.Distance(transform.position, t.position);
        distanceScore = Mathf.InverseLerp(_interactDistance, 0, distance);
        return distance < _interactDistance;
    }
    /// <summary>
    /// Compares the XZ direction to the point against the fixed vector (-1,-1), not the player's
    /// facing. For example, a point offset (-3,y,-3) gives 0 degrees and a score of 1, while an
    /// offset (1,y,0) gives 135 degrees and fails a 90 degree test. Passing 0 returns true and
    /// leaves angleScore unchanged.
    /// </summary>
    private bool WithinFacingAngle(Transform t, Vector3 point, float angle)
    {
        if (angle == 0)
        {
            return true;
        }
        direction = point - t.position;
        fwdV3 = Vector3.back + Vector3.left;
        fwd.x = fwdV3.x;
        fwd.y = fwdV3.z;
        dir.x = direction.x;
        dir.y = direction.z;
        curAngle = Mathf.Abs(Vector2.Angle(fwd, dir));
        angleScore = Mathf.InverseLerp(angle, 0, curAngle);
        return curAngle < angle;
    }
    public void FilterOccluderOut()
    {
    }

    /// <summary>
    /// The Contains check keeps the list free of duplicates.
    /// </summary>
    public void AddNonFadeable(GameObject go)
    {
        if (!nonFadeableObjects.Contains(go)) nonFadeableObjects.Add(go);
    }

    public void RemoveNoneFadeable(GameObject go)
    {
        if (nonFadeableObjects.Contains(go)) nonFadeableObjects.Remove(go);
    }

    /// <summary>
    /// Switches on the highest set bit only, so lower sources are ignored. Sources with no case,
    /// and Global without pO, fall through to opaque.
    /// </summary>
    private float GetFadeValue(FadeSource fSource)
    {
        msb = GetMSB(fSource);
        switch (msb)
        {
            case (int)FadeSource.Interactable:
            case (int)FadeSource.OperatorOverride:
                return Construct.opaqueValue;
            case (int)FadeSource.Placement:
                return HalfFade;
            case (int)FadeSource.Temp:
            case (int)FadeSource.AboveOff:
                return Construct.invisibleValue;
            case (int)FadeSource.Collider:
                return Construct.opaqueValue;
            case (int)FadeSource.Occlude:
                return Construct.obstructedValue;
            // With Global, floors below the global fade level are opaque and floors above it
            // invisible. At that level, ceilings and roofs stay opaque. Other objects are
            // invisible in ShowFloor; otherwise they are half-faded if the player is on that floor
            // and Occlude is set, and opaque if not.
            case (int)FadeSource.Global:
                if (pO)
                {
                    atLvl = Building.playerFloorLevel == pO.floorNum;
                    isCeiling = (pO.constructType & ConstructType.ALL_CEILINGS_ROOFS) != 0;
                    if (pO.floorNum < Building.globalFadeLevel)
                    {
                        return Construct.opaqueValue;
                    }
                    else if (pO.floorNum == Building.globalFadeLevel)
                    {
                        if (SourceContains(FadeSource.Occlude) && pO.floorNum == Building.playerFloorLevel)
                        {
                            if (atLvl)
                            {
                                if(PlayerInfo.globalFadeState == FadeState.ShowFloor)
                                {
                                    if(isCeiling)
                                    {
                                        return Construct.opaqueValue;
                                    }
                                    else
                                    {
                                        return Construct.invisibleValue;
                                    }
                                }
                                else
                                {
                                    if(isCeiling)
                                    {
                                        return Construct.opaqueValue;
                                    }
                                    else
                                    {
                                        return HalfFade;
                                    }
                                }
                            }
                            else
                            {
                                return Construct.opaqueValue;
                            }
                        }
                        else
                        {
                            if(PlayerInfo.globalFadeState == FadeState.ShowFloor)
                            {
                                if(isCeiling)
                                {
                                    return Construct.opaqueValue;
                                }
                                else
                                {
                                    return Construct.invisibleValue;
                                }
                            }
                            else
                            {
                                return Construct.opaqueValue;
                            }
                        }
                    }
                    else if (pO.floorNum > Building.globalFadeLevel)
                    {
                        return Construct.invisibleValue;
                    }
                }
                break;
        }
        return Construct.opaqueValue;
    }
    /// <summary>
    /// Called from Start with no argument; it gathers the ditherable renderers and hands them to
    /// the overload below.
    /// </summary>
    public void SetUp(Collider[] occCol = null)
    {
        SetUp(GetDitherableRenderers());
    }
    /// <summary>
    /// Gathering renderers must come before SetUpMaterialInstances, because GetDitherableRenderers
    /// fills sharedMaterials when property blocks are off. All per-renderer arrays are sized from
    /// the same renderer count.
    /// </summary>
    public void SetUp(MeshRenderer[] preSetRenderers)
    {
        if (mainRenderer == null) mainRenderer = GetComponent<MeshRenderer>();
        meshRenderers = GetDitherableRenderers();
        alphaVals = new float[meshRenderers.Length];
        alphaTargets = new float[meshRenderers.Length];
        curDitherVals = new float[meshRenderers.Length];
        if (useMatPropBlocks)
        {
            SetUpMaterialPropertyBlocks();
        }
        else
        {
            SetUpMaterialInstances();
        }
        string name = gameObject.name;

        nameContainsTrunk = name.Contains(trunk);
        nameContainsRoof = name.Contains(roof);
        nameContainsCeiling = name.Contains(ceiling);
        nameContainsHatch = name.Contains(hatch);

        // Removes null colliders in place by moving the last live entry into each hole, then
        // shrinks the array. For example, [A, null, B] becomes [A, B, B] with length 2 and is
        // resized to [A, B]. Order is not preserved.
        int length = occlusionColliders.Length;
        int index = 0;
        while (index < length)
        {
            if (!occlusionColliders[index])
            {
                occlusionColliders[index] = occlusionColliders[length - 1];
                length--;
            }
            else
            {
                index++;
            }
        }
        if (occlusionColliders.Length != length)
        {
            System.Array.Resize(ref occlusionColliders, length);
        }
    }
    /// <summary>
    /// Includes inactive children. A renderer qualifies if any non-null material whose name lacks
    /// "Shadow" has _Dithering or _Alpha, and the break stops it from being added once per
    /// material.
    /// </summary>
    private MeshRenderer[] GetDitherableRenderers()
    {
        MeshRenderer[] rends_all = GetComponentsInChildren<MeshRenderer>(true);
        List<MeshRenderer> rends = new List<MeshRenderer>();
        List<Material> curSharedMaterialList = new List<Material>();
        foreach (MeshRenderer rend in rends_all)
        {
            rend.GetSharedMaterials(curSharedMaterialList);
            foreach (Material mat in curSharedMaterialList)
            {
                if (mat && !mat.name.Contains("Shadow"))
                {
                    if (mat.HasProperty(dithering) || mat.HasProperty(matalpha))
                    {
                        rends.Add(rend);
                        break;
                    }
                }
            }
        }
        // In material-instance mode, records each kept renderer's shared materials by slot, so
        // later loops can pair them with the instance list.
        if (!useMatPropBlocks)
        {
            sharedMaterials = new List<Material>[rends.Count];
            for (int i = 0; i < rends.Count; i++)
            {
                sharedMaterials[i] = new List<Material>();
                rends[i].GetSharedMaterials(sharedMaterials[i]);
            }
        }
        return rends.ToArray();
    }
    /// <summary>
    /// Exact per-renderer comparison against alphaTargets; in instance mode only materials with
    /// _Dithering are checked.
    /// </summary>
    public bool AtTarget()
    {
        if (useMatPropBlocks)
        {
            for (int i = 0; i < matPropBlocks.Length; i++)
            {
                if (matPropBlocks[i].GetFloat(dithering) != alphaTargets[i])
                {
                    return false;
                }
            }
        }
        else
        {
            for (int rendIdx = 0; rendIdx < meshRenderers.Length; rendIdx++)
            {
                for (int sharedMatIdx = 0; sharedMatIdx < sharedMaterials[rendIdx].Count; sharedMatIdx++)
                {
                    curMat = sharedMaterials[rendIdx][sharedMatIdx];
                    if (curMat.HasProperty(dithering) && curMat.GetFloat(dithering) != alphaTargets[rendIdx])
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Same check against a single value for every renderer; an empty block array counts as at
    /// target.
    /// </summary>
    public bool AtTarget(float t)
    {
        if (useMatPropBlocks)
        {
            foreach (MaterialPropertyBlock block in matPropBlocks)
            {
                if (block.GetFloat(dithering) != t)
                {
                    return false;
                }
            }
        }
        else
        {
            for (int rendIdx = 0; rendIdx < meshRenderers.Length; rendIdx++)
            {
                for (int sharedMatIdx = 0; sharedMatIdx < sharedMaterials[rendIdx].Count; sharedMatIdx++)
                {
                    curMat = sharedMaterials[rendIdx][sharedMatIdx];
                    if (curMat.HasProperty(dithering) && curMat.GetFloat(dithering) != t)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Blocks start empty, and nothing here reads the renderers' current blocks.
    /// </summary>
    protected void SetUpMaterialPropertyBlocks()
    {
        matPropBlocks = new MaterialPropertyBlock[meshRenderers.Length];
        for (int i = 0; i < matPropBlocks.Length; i++)
        {
            matPropBlocks[i] = new MaterialPropertyBlock();
        }
    }
    /// <summary>
    /// Reads the sharedMaterials lists by slot, then stores each renderer's material list, which
    /// FadeMaterialInstances writes its values into.
    /// </summary>
    protected void SetUpMaterialInstances()
    {
        materials = new List<Material>[meshRenderers.Length];
        for (int rendIdx = 0; rendIdx < meshRenderers.Length; rendIdx++)
        {
            MeshRenderer rend = meshRenderers[rendIdx];
            for (int sharedMatIdx = 0; sharedMatIdx < sharedMaterials[rendIdx].Count; sharedMatIdx++)
            {
                curMat = sharedMaterials[rendIdx][sharedMatIdx];
                if (curMat.HasProperty(dithering) || curMat.HasProperty(matalpha))
                {
                    rend.materials[sharedMatIdx] = new Material(curMat);
                }
            }
            materials[rendIdx] = new List<Material>();
            rend.GetMaterials(materials[rendIdx]);
        }
    }
    /// <summary>
    /// Computes the stepped values first, because the push reads alphaVals, alphaTargets and
    /// curDitherVals.
    /// </summary>
    protected void FadePropertyBlocks(float t)
    {
        SetDitherValue(t);
        SetMaterialPropertyBlocks();
    }
    protected void GetMaterialPropertyBlocks()
    {
        for (int i = 0; i < matPropBlocks.Length; i++)
        {
            if(meshRenderers[i])meshRenderers[i].GetPropertyBlock(matPropBlocks[i]);
        }
    }
    /// <summary>
    /// Acts only when pO.meshObject.cheddarHighlight exists, writing each renderer's stepped value
    /// into its ditherRends map and SetDither. Because the skip test uses the pre-step value, the
    /// frame that lands on the target still writes. Exceptions from SetDither are caught and
    /// ignored, so the remaining renderers are still processed.
    /// </summary>
    protected void SetMaterialPropertyBlocks()
    {
        if (debugOccludeCall)
            Debug.Log("Here");

        if (pO && pO.meshObject.cheddarHighlight)
        {
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                if (meshRenderers[i] && curDitherVals[i] != alphaTargets[i])
                {
                    pO.meshObject.cheddarHighlight.ditherRends[meshRenderers[i]] = alphaVals[i];

                    try
                    {
                        pO.meshObject.cheddarHighlight.SetDither(meshRenderers[i], alphaVals[i]);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
    }
    /// <summary>
    /// Applies the rules that change the target for each renderer, then steps it with MoveTowards.
    /// For example, a current value of 0.2 toward 1 with fadeSpeed 2 and a 0.1 s frame gives 0.4.
    /// </summary>
    protected void SetDitherValue(float t)
    {
        foreach (GameObject go in nonFadeableObjects)
        {
            go.SetActive(t == Construct.opaqueValue);
        }
        HandleLightActivation();
        for (int i = 0; i < matPropBlocks.Length; i++)
        {
            isOnFirstFloor = pO ? pO.floorNum == 0 : false;
            excludeHalfFadeOutside = !PlayerInfo.currentBuilding && isOnFirstFloor;
            excludeHalfOnLevel = PlayerInfo.currentBuilding && pO && pO.floorNum == Building.playerFloorLevel;
            shouldExcludeHalfFade = halfFadeExclusions.Contains(meshRenderers[i]) && (excludeHalfFadeOutside || excludeHalfOnLevel);

            usingHalfFadeDither = t == HalfFade;
            // The half-fade value becomes opaque for excluded renderers, and a stood-on object is
            // forced opaque unless Global is set.
            targetAlpha = (usingHalfFadeDither && shouldExcludeHalfFade) || (IsStoodOn() && !SourceContains(FadeSource.Global)) ? Construct.opaqueValue : t;
            
            // Objects above the global fade level are pinned to 1 whatever the other rules
            // decided.
            if(SourceContains(FadeSource.Global) && pO && pO.floorNum > Building.globalFadeLevel)
            {
                targetAlpha = 1;
            }

            // With cheddarHighlight the running value comes from alphaVals; otherwise it is read
            // from the renderer's property block.
            curMatDitherValue = pO && pO.meshObject.cheddarHighlight ? alphaVals[i] : matPropBlocks[i].GetFloat(dithering);
            curDitherVals[i] = curMatDitherValue;
            curMatDitherValue = Mathf.MoveTowards(curMatDitherValue, targetAlpha, fadeSpeed * Time.deltaTime);
            alphaVals[i] = curMatDitherValue;
            alphaTargets[i] = targetAlpha;
            // The flag latches once any excluded renderer qualifies. After feeding
            // changeInteractorState it is cleared at the end, so it is recomputed every call.
            if (!hasHalfFade)
            {
                try
                {
                    // A missing pO or building throws here; the exception is logged with this
                    // GameObject for context and the loop continues.
                    hasHalfFade = halfFadeExclusions.Contains(meshRenderers[i]) && (PlayerInfo.currentBuilding || (showHalfFadeExlusionsFirstFloor && pO.floorNum == 0)) && !(Building.globalFadeLevel < pO.floorNum);
                }
                catch (System.NullReferenceException)
                {
                    Debug.LogError("Null Reference Exception " + gameObject.name, gameObject);
                }
            }
        }
        // The aggregate alpha moves toward the raw fade value, not toward the per-renderer
        // targets. For example, from 0.97 toward 1, a step of 0.032 lands on 1; with a previous
        // value of 0.97 this marks a completed fade.
        alpha = Mathf.MoveTowards(alpha, t, fadeSpeed * Time.deltaTime);
        // alphaLastFrame stores the previous alpha, so this detects the frame alpha
        // arrives at or leaves t.
        bool fadeDownCompleted = alpha == t && alphaLastFrame != t;
        bool fadeUpCompleted = alpha != t && alphaLastFrame == t;
        changeInteractorState = fadeDownCompleted || fadeUpCompleted || hasHalfFade;
        alphaLastFrame = alpha;
        hasHalfFade = false;
    }
    /// <summary>
    /// Maps a block's dither value to render settings. Opaque turns shadows on and the keyword
    /// toggle off; invisible turns shadows off and leaves the toggle unchanged; any value in
    /// between turns both on.
    /// </summary>
    private void ChangeMaterialProperties(MeshRenderer rend, MaterialPropertyBlock propBlock)
    {
        // if opaque
        if (propBlock.GetFloat(dithering) == Construct.opaqueValue)
        {
            rend.receiveShadows = true;
            propBlock.SetFloat("_DitheringKwToggle", 0);
        }
        // if invisible
        else if (propBlock.GetFloat(dithering) == Construct.invisibleValue)
        {
            rend.receiveShadows = false;
        }
        // else partial alpha
        else
        {
            propBlock.SetFloat("_DitheringKwToggle", 1);
            rend.receiveShadows = true;
        }
    }
    /// <summary>
    /// Nothing happens without listed objects or without pO. The player's floor modifier is used as
    /// is when it is 1 or less and ignored above that; for example, floor 2 with modifier 1
    /// activates objects on floor 3. Outside buildings only ground-floor objects are shown.
    /// </summary>
    private void HandleLightActivation()
    {
        if (showOnlyWhenOnSameLevel == null || showOnlyWhenOnSameLevel.Length == 0)
        {
            return;
        }

        if(!pO)
        {
            return;
        }

        floorMod = Building.playerFloorModifier <= 1 ? Building.playerFloorModifier : 0;
        
        playerIsOnFloor = PlayerInfo.currentBuilding && (Building.playerFloorLevel + floorMod == pO.floorNum);
        activateGroundLevel = !PlayerInfo.currentBuilding && pO.floorNum == 0;
        result = playerIsOnFloor || activateGroundLevel;

        foreach (GameObject go in showOnlyWhenOnSameLevel)
        {
            go.SetActive(result);
        }
    }
    /// <summary>
    /// Overrides the floor rule until the next property-block fade, where HandleLightActivation
    /// sets the objects again.
    /// </summary>
    public void ForceLightsActive(bool state)
    {
        foreach (GameObject go in showOnlyWhenOnSameLevel)
        {
            go.SetActive(state);
        }
    }
    /// <summary>
    /// Steps each material instance toward its target. Here the half fade is keyed on the
    /// obstructed value and swapped for HalfFade. _Alpha is stored inverted, so an _Alpha of 0.8 is
    /// read as 0.2. Materials with neither property take the target directly and are skipped.
    /// </summary>
    protected void FadeMaterialInstances(float t)
    {
        foreach (GameObject go in nonFadeableObjects)
        {
            go.SetActive(t == Construct.opaqueValue);
        }
        // sharedMaterials is only filled in material-instance mode, so this returns before any
        // stepping otherwise.
        if (sharedMaterials == null)
        {
            return;
        }
        for (int rendIdx = 0; rendIdx < meshRenderers.Length; rendIdx++)
        {
            MeshRenderer rend = meshRenderers[rendIdx];
            shouldExcludeHalfFade = halfFadeExclusions.Contains(rend) && (PlayerInfo.currentBuilding || (showHalfFadeExlusionsFirstFloor && pO.floorNum == 0)) && !(Building.globalFadeLevel < pO.floorNum);

            usingHalfFadeDither = t == Construct.obstructedValue;
            targetAlpha = (usingHalfFadeDither && shouldExcludeHalfFade) ? Construct.opaqueValue : usingHalfFadeDither ? HalfFade : t;

            if (SourceContains(FadeSource.Global) && pO && pO.floorNum > Building.globalFadeLevel)
            {
                targetAlpha = 1;
            }


            List<Material> sharedMats = sharedMaterials[rendIdx];
            List<Material> mats = materials[rendIdx];
            for (int sharedMatIdx = 0; sharedMatIdx < sharedMats.Count; sharedMatIdx++)
            {
                curMat = sharedMats[sharedMatIdx];
                useDither = curMat.HasProperty(dithering);
                useAlpha = curMat.HasProperty(matalpha);
                curMatDitherValue = useDither ? mats[sharedMatIdx].GetFloat(dithering) :
                                useAlpha ? 1 - mats[sharedMatIdx].GetFloat(matalpha) : targetAlpha;
                if (curMatDitherValue != targetAlpha)
                {
                    curMatDitherValue = Mathf.MoveTowards(curMatDitherValue, targetAlpha, fadeSpeed * Time.deltaTime);
                    if (useDither)
                    {
                        mats[sharedMatIdx].SetFloat(dithering, curMatDitherValue);
                    }
                    if (useAlpha)
                    {
                        mats[sharedMatIdx].SetFloat(matalpha, 1 - curMatDitherValue);
                    }
                }
            }
        }
        // Runs once per frame, after all renderers have been stepped.
        alpha = Mathf.MoveTowards(alpha, t, fadeSpeed * Time.deltaTime);
        bool fadeDownCompleted = alpha == t && alphaLastFrame != t;
        bool fadeUpCompleted = alpha != t && alphaLastFrame == t;
        changeInteractorState = fadeDownCompleted || fadeUpCompleted;
        alphaLastFrame = alpha;
    }
    /// <summary>
    /// Removal runs first, so a flag passed as both arguments ends up set; the default None clears
    /// nothing.
    /// </summary>
    public void ChangeFadeSources(FadeSource add, FadeSource remove = FadeSource.None)
    {
        RemoveFadeSource(remove);
        AddFadeSource(add);
    }

    /// <summary>
    /// Runs once per Fade event. It picks the fade value for the current sources, steps the
    /// renderers through the active path, then calls pO.CheckLayer. With Temp set, or a preview
    /// target while visible, that call uses the preview settings every frame; otherwise it runs
    /// only on transition frames and uses the fade value.
    /// </summary>
    public void Fade()
    {
        if (GetMSB(fadeSource) == (int)FadeSource.Global)
        {
            if (pO)
            {
                target = pO.floorNum <= Building.globalFadeLevel ? Construct.opaqueValue : Construct.invisibleValue;
            }
        }
        if (useMatPropBlocks)
        {
            FadePropertyBlocks(GetFadeValue(fadeSource));
        }
        else
        {
            FadeMaterialInstances(GetFadeValue(fadeSource));
        }
        if(pO)
        {
            if(SourceContains(FadeSource.Temp) || (ConstructionPreviewer.previewTarget && alpha != Construct.invisibleValue))
            {
                if (ConstructionPreviewer.previewTarget)
                {
                    pO.CheckLayer(ConstructionPreviewer.previewTarget.buildSettings);
                }
            }
            else if(changeInteractorState)
            {
                pO.CheckLayer(GetFadeValue(fadeSource));
            }
        }

    }
    /// <summary>
    /// AddFadeSource refuses Global for names containing Trunk, so those objects never enter the
    /// global fade.
    /// </summary>
    public void BeginGlobalFade()
    {
        AddFadeSource(FadeSource.Global);
    }
    public void EndGlobalFade()
    {
        RemoveFadeSource(FadeSource.Global);
    }
    /// <summary>
    /// Replaces the collider list with the GameObject's own collider; if there is none, the
    /// existing array is kept.
    /// </summary>
    public void GetFirstCollider()
    {
        if (GetComponent<Collider>())
        {
            occlusionColliders = new Collider[1];
            occlusionColliders[0] = GetComponent<Collider>();
        }
    }
    /// <summary>
    /// For non-roof objects, the player's ground collider must be one of the occlusion colliders.
    /// For roofs, the player must stand on a Roof in the same building, and be almost at
    /// pO.floorNum or on a floor no lower than it.
    /// </summary>
    private bool IsStoodOn()
    {
        Collider standingCollider = Singleton<Player>.Instance.motor.GroundingStatus.GroundCollider;

        if (!nameContainsRoof)
        {
            if (!standingCollider) return false;
            return MatchesOcclusionColliders(standingCollider.gameObject);
        }

        playerIsOnRoof = standingCollider ? standingCollider.TryGetComponent<Roof>(out Roof r) : false;
        if (!playerIsOnRoof) return false;

        if (!pO)
        {
            return false;
        }
        try
        {
            sameBuilding = PlayerInfo.currentBuilding ? pO.building == PlayerInfo.currentBuilding : false;
        }
        catch (System.Exception e)
        {
            // These logs walk three parents up the hierarchy to name the object and its building.
            Debug.LogFormat("{0} - [{3}] of building {1} threw {2}", name, transform.parent.parent.parent.name, e, transform.parent.parent.name);
            Debug.LogFormat("{0} - [{2}, {3}] has PO? {1}", name, pO != null, transform.parent.parent.name, transform.parent.parent.parent.name);
            Debug.LogFormat("{0} - [{2}, {3}] has building? {1}", name, pO ? (pO.building != null).ToString() : "Not even a PO bro", transform.parent.parent.name, transform.parent.parent.parent.name);
        }
        if (!sameBuilding)
        {
            return false;
        }
        return pO.building.PlayerAlmostAtFloor(pO.floorNum, Building.floorHeightMargin) || !(Building.playerFloorLevel < pO.floorNum);
    }
    /// <summary>
    /// Matches by GameObject, so any collider on the same object as an occlusion collider counts.
    /// </summary>
    private bool MatchesOcclusionColliders(GameObject g)
    {
        foreach (Collider col in occlusionColliders)
        {
            if (col.gameObject == g)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Changes the building count only when the state flips, so repeated calls with the same flag
    /// are harmless. For example, add, add, remove moves the count +1, 0, -1.
    /// </summary>
    private void TrackOcclusionInBuilding(bool add)
    {
        if (!pO)
        {
            return;
        }
        if (add && !occluded)
        {
            pO.building.occludedObjects++;
        }
        else if (!add && occluded)
        {
            pO.building.occludedObjects--;
        }
        occluded = add;
    }
    /// <summary>
    /// OR-ing makes adding an already set source a no-op.
    /// </summary>
    public void AddFadeSource(FadeSource s)
    {
        // temp fix for keeping the trees on global fade lock invis
        if (s == FadeSource.Global && nameContainsTrunk) return;
        if (pO && pO.debugFadeStuff && s == FadeSource.Temp)
        {
            Debug.LogFormat("ADDING {0} from {1}", s, pO.name);
        }
        fadeSource |= s;
    }
    /// <summary>
    /// Clears every bit of the mask, so several sources can be removed at once.
    /// </summary>
    public void RemoveFadeSource(FadeSource s)
    {
        if (pO && pO.debugFadeStuff && s == FadeSource.Temp)
        {
            Debug.LogFormat("REMOVING {0} from {1}", s, pO.name);
        }
        fadeSource &= ~s;
    }
    /// <summary>
    /// True when s is at least the current highest bit. For example, with bits 2 and 4 set the top
    /// is 4, so s of 4 overrides and s of 2 does not.
    /// </summary>
    public bool SourceOverrides(FadeSource s)
    {
        return (int)s >= GetMSB(fadeSource);
    }
    /// <summary>
    /// Requires every bit of s to be set; s of None is always contained.
    /// </summary>
    public bool SourceContains(FadeSource s)
    {
        return (fadeSource & s) == s;
    }
    /// <summary>
    /// Base-2 logarithm truncated to an integer, then shifted back into a single bit. For example,
    /// n = 12 gives log2 of about 3.58, truncated to 3, and 1 &lt;&lt; 3 = 8.
    /// </summary>
    private int GetMSB(int n)
    {
        return (1 << (int)(Mathf.Log(n) / log2));
    }
    private int GetMSB(FadeSource s)
    {
        return GetMSB((int)s);
    }
}
