using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Snap point collider spawned while building; it removes itself when building ends or when it
/// overlaps other objects.
/// </summary>
public class BuildCollider : MonoBehaviour
{
    [SerializeField] private ConstructType _type;
    public ConstructType type { get => _type; }
    
    [SerializeField] private Collider col;

    public ConnectionShowType showType = ConnectionShowType.None;

    public int floorLevel;

    [SerializeField] LayerMask obstructions;

    public Construct construct;
    public FixedConnectionPoint point;

    bool lockedIn;
    public bool active, destroying, obstrcuted, supportLock;

    private void Awake()
    {
        EventHandler.BeginBuilding += ReCheckValidity;
        EventHandler.EndBuilding += EndBuilding;
        EventHandler.StateChange += OnChangeState;
        EventHandler.GlobalFadeChange += OnGlobalFadeChange;
    }

    public List<string> overlapps = new List<string>();
    void OnDestroy()
    {
        ConstructionPreviewer.conPreviewer.RemoveColliderFromPool(this);
        EventHandler.BeginBuilding -= ReCheckValidity;
        EventHandler.EndBuilding -= EndBuilding;
        EventHandler.StateChange -= OnChangeState;
        EventHandler.GlobalFadeChange -= OnGlobalFadeChange;
    }

    void OnChangeState(States from, States to)
    {
        if(to != States.Building)
        {
            EndBuilding();
        }
    }

    /// <summary>
    /// The destroying flag stops repeat calls. The collider is switched off at once, and the object
    /// is destroyed half a second later unless ReCheckValidity or ValidateContacts cancels it
    /// first.
    /// </summary>
    void EndBuilding()
    {
        if (destroying)
            return;

        destroying = true;
        col.enabled = false;
        Invoke("DelayedDestroy", 0.5f);
    }

    void DelayedDestroy()
    {
        Destroy(gameObject);
    }


    public void MatchConnectPoint(Construct c, FixedConnectionPoint point)
    {
        transform.position = c.transform.TransformPoint(point.detectionPos);
        // Only the first rotation in the point's list is applied, added to the construct's euler
        // angles.
        transform.rotation = Quaternion.Euler(c.transform.eulerAngles + point.rotations[0]);
        SetConstruct(c, point);
    }

    /// <summary>
    /// Reset State of these values
    /// </summary>
    public void SetConstruct(Construct c, FixedConnectionPoint p)
    {
        // Colliders whose show type is None skip this setup and keep their current construct and
        // point.
        if (showType == ConnectionShowType.None)
            return;


        construct = c;
        point = p;
        showType = p.showWhen;
        OnGlobalFadeChange(Building.globalFadeLevel);
    }

    public void CheckValidity(Construct c, bool debug)
    {
        // The own collider is disabled during the overlap test so it does not count as a hit on
        // itself, then re-enabled.
        col.enabled = false;

        //check for any collision with other  things on construct layer
        Collider[] hitColliders = Physics.OverlapBox(col.transform.position, col.bounds.extents / 2f, transform.rotation, obstructions);

        if (debug)
            PrintColliders(hitColliders);

        // After the first check passes the point is locked in, and later overlaps no longer
        // destroy it.
        if (hitColliders.Length != 0 && !lockedIn)
        {
            Destroy(gameObject);
        }
        else
        {
            lockedIn = true;
        }
        col.enabled = true;
    }

    void PrintColliders(Collider[] cols)
    {
        if (cols.Length == 0)
            return;
        foreach (var c in cols) { }

    }

    /// <summary>
    /// This method is actually for rebuilding because decorations and other constructs
    /// could have been placed after the collider was placed
    /// </summary>
    public void ReCheckValidity()
    {
        //Get previewer instance to see if it is over a construct
        Construct c = ConstructionPreviewer.previewTarget is Construct ? ConstructionPreviewer.previewTarget as Construct : null;

        //if it is a construct, only check contruct and decoration layers
        if (c && (c.constructType & type) == 0)
        {
            return;
        }

        // A pending delayed destroy is cancelled here for support-locked points or when ending
        // building scheduled it; the destroying flag is cleared in every case.
        if(supportLock || destroying)
            CancelInvoke("DelayedDestroy");
        destroying = false;
        col.enabled = false;

        //check for any collision with other  things on construct layer
        Collider[] hitColliders = Physics.OverlapBox(col.transform.position, col.bounds.extents / 2f, transform.rotation, LayerMask.GetMask("Construct", "ConstructIgnore", "Decoration", "DecorationIgnore"));

        // Any overlap on the construct or decoration layers removes the point, including points
        // that are locked in.
        if (hitColliders.Length != 0)
        {
            Destroy(gameObject);
        }

        col.enabled = true;
    }

    void OnGlobalFadeChange(int i)
    {
        // Points above the current fade level are hidden. While a roof or ceiling is previewed,
        // one extra level shows, and ground-floor points always show when the player is on the
        // ground floor.
        active = floorLevel <= Building.globalFadeLevel;

        Construct c = ConstructionPreviewer.previewTarget is Construct ? ConstructionPreviewer.previewTarget as Construct : null;
        if (c != null)
        {
            bool isAkindOfRoof = (c.constructType & ConstructType.ALL_CEILINGS_ROOFS) != 0;

            if (isAkindOfRoof)
            {
                active = floorLevel <= Building.globalFadeLevel + 1;
                bool s = Building.playerFloorLevel == 0 && construct.floorNum == 0;
                active = active || s;
            }
        }

        gameObject.SetActive(active);
    }

    public void ValidateContacts(Construct c, FixedConnectionPoint point)
    {
        construct.CheckLayer(c.buildSettings);

        bool s = false;
        //Count contacts
        bool xs = c.buildSettings.minContacts > 0 ? c.buildSettings.CheckForContacts(transform, out s, out overlapps) : true;
        if (xs) // main contact found, lock in to end delable
            supportLock = true;

        if (!xs && !supportLock)
        {
            Invoke("DelayedDestroy", 0.5f);
        }
        else
        {
            CancelInvoke("DelayedDestroy");
        }
    }
}
