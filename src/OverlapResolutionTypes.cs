/*
 * Resolves overlaps between optional child parts of placed meshes. A manager's CheckForOverlaps
 * clears its parts' flags and broadcasts each part so that other managers can test it in
 * OnContextualOverlap. Then it rechecks dependency counts. When an incoming part intersects a
 * local part of the same type, the local part resolves as placed first and the incoming one as
 * placed second. Hidden parts are recorded in the removed lists. A part with too few active
 * dependencies hides its collider object.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ContextualPartManager
{
    public PlaceableMesh placeMesh;
    public ContextualMesh[] contextualMeshes;
    public HashSet<PlaceableObject> overlappers = new HashSet<PlaceableObject>();
    public List<ContextualMesh> removed = new List<ContextualMesh>();

    public Transform transform {
        get {
            return placeMesh.transform;
        }
    }

    public void FindComponents()
    {
        contextualMeshes = placeMesh.GetComponentsInChildren<ContextualMesh>();
    }

    public void SetUp(PlaceableMesh pMesh)
    {
        placeMesh = pMesh;
        foreach(ContextualMesh child in contextualMeshes)
        {
            child.manager = pMesh;
        }
    }

    public void CheckForOverlaps()
    {
        ResetStateForOverlap();

        foreach(ContextualMesh m in contextualMeshes)
        {
            EventHandler.OnContextualOverlap(m);
        }

        foreach(ContextualMesh m in contextualMeshes)
        {
            m.CheckDependancies();
        }
    }

    public void OnContextualOverlap(ContextualMesh overlapper)
    {
        // Parts belonging to this manager are never tested against one another.
        if (IsOverlappingSelf(overlapper)) { return;}

        if (OverlappedBy(overlapper))
        {
            overlapper.ResolveOverlap(false);
            // The incoming part is recorded here only if resolving actually deactivated it.
            if (!overlapper.gameObject.activeSelf)
                removed.Add(overlapper);
        }

        foreach(ContextualMesh m in contextualMeshes)
        {
            m.CheckDependancies();
        }
    }

    private bool IsOverlappingSelf(ContextualMesh overLapper)
    {
        foreach(ContextualMesh m in contextualMeshes)
        {
            if(m == overLapper) return true;
        }
        return false;
    }

    private bool OverlappedBy(ContextualMesh overlapper)
    {
        if (placeMesh == null) { return false; }

        foreach (ContextualMesh m in contextualMeshes)
        {
            if (m.type == overlapper.type)
            {
                // Collider bounds are axis-aligned world boxes; only the first intersecting
                // same-type part is resolved.
                if (overlapper.col.bounds.Intersects(m.col.bounds))
                {
                    m.ResolveOverlap(true);
                    // The local part is recorded in the incoming part's manager's list, so each
                    // list can hold parts owned by the other side.
                    overlapper.manager.contextualManager.removed.Add(m);
                    return true;
                }
            } 
        }
        return false;
    }

    public void UndoOverlapFrom(PlaceableMesh overlapper)
    {
        // Iterating backwards keeps RemoveAt from skipping entries; only the list changes, and the
        // parts' active state is left as it is.
        for (int i = removed.Count-1; i > -1; i--)
        {
            if(removed[i].manager == overlapper)
            {
                removed.RemoveAt(i);
            }

        }
    }

    private void ResetStateForOverlap()
    {
        foreach(ContextualMesh m in contextualMeshes)
        {
            m.overlapping = false;
        }
    }
}


[System.Serializable]
public class ContextualMesh : MonoBehaviour
{
    public bool overlapping;
    public ContextualPartType type;
    public ContextualPartType overlapFlags;
    public OverlapResolutionType resolution;
    public Collider col;
    public int minimumDependancies;
    public int currentDependancies;
    public GameObject[] dependancies;
    public PlaceableMesh manager;

    public void ResolveOverlap(bool wasPlacedFirst)
    {
        // FirstToSpawn and RemoveLast both keep the earlier part and hide the later one;
        // RemoveFirst hides the earlier one. Any other resolution reapplies the current flag.
        if (resolution == OverlapResolutionType.FirstToSpawn)
        {
            overlapping = !wasPlacedFirst;
        }
        else if (resolution == OverlapResolutionType.RemoveFirst)
        {
            overlapping = wasPlacedFirst;
        }
        else if (resolution == OverlapResolutionType.RemoveLast)
        {
            overlapping = !wasPlacedFirst;
        }

        SetOverlapState(overlapping);
    }

    public void SetOverlapState(bool state)
    {
        overlapping = state;
        // Overlapping hides the collider's GameObject; clearing it shows that object again.
        col.gameObject.SetActive(!overlapping);
    }

    //SHOULD BE CALLED BY CONTEXTUAL PART MANAGER AFTER ITERATIONS ARE FINISHED
    public void CheckDependancies()
    {
        // Parts not yet set up by a manager are skipped.
        if (manager == null) return;
        currentDependancies = 0;
        foreach (GameObject dependable in dependancies)
        {
            if (dependable.activeSelf)
            {
                currentDependancies++;
            }
        }

        // Example: minimumDependancies 2 with one active dependency hides the collider object;
        // this method never reactivates it.
        if (currentDependancies < minimumDependancies)
        {
            col.gameObject.SetActive(false);
        }
    }
}
