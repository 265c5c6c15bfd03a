/*
 * Prepares a placed object's renderers, colliders, materials and highlight data. SetUp finds the
 * occluder if it is unset, gathers the child MeshRenderers, passes itself to the contextual
 * manager, then sorts the child colliders and collects the materials. SetUpMeshes reads the
 * renderers array that SetUp fills just before it. OnDisable unsubscribes the contextual manager's
 * handler from EventHandler.ContextualOverlap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
public class PlaceableMesh : MonoBehaviour
{
    public Occluder occluder;
    public MeshRenderer[] renderers;
    public List<Collider> _interactionColliders = new List<Collider>();
    public List<Collider> interactionColliders
    {
        // Each read builds a new list without the null or destroyed colliders and stores it as the
        // backing field. Changes made through the returned list therefore persist.
        get
        {
            var nullsRemoved = new List<Collider>();
            foreach (var col in _interactionColliders)
                if (col != null)
                    nullsRemoved.Add(col);
            _interactionColliders = nullsRemoved;
            return _interactionColliders;
        }
        set => _interactionColliders = value;
    }
    public List<Collider> colliders;
    public List<Collider> layerChangeIgnoreColliders = new List<Collider>();
    public List<Material> materials = new List<Material>();
    public ContextualPartManager contextualManager;
    public InteractableObject[] subInteractors;
    public void RemoveShadowMaterials()
    {
        foreach (var renderer in renderers)
        {
            if (renderer.sharedMaterials.Length == 0)
                continue;
            // Keeps only the first material slot. For example, a renderer with three shared
            // materials ends up with one, and a renderer with none is skipped.
            renderer.sharedMaterials = new[] { renderer.sharedMaterials[0] };
        }
    }

    public UnityEvent OnDelete;
    public CheddarHighlight cheddarHighlight;

    void Start()
    {
        if (occluder == null)
        {
            occluder = GetComponent<Occluder>();
        }
    }
    public void SetUp()
    {
        if (occluder == null)
        {
            occluder = GetComponent<Occluder>();
        }
        if (occluder != null)
        {
            occluder.SetUp();
        }
        renderers = GetComponentsInChildren<MeshRenderer>(true);
        // contextualManager is used without a null check, so it must be assigned before SetUp
        // runs.
        contextualManager.SetUp(this);
        SetUpColliders();
        SetUpMeshes();
    }
    void OnDisable()
    {
        EventHandler.ContextualOverlap -= contextualManager.OnContextualOverlap;
    }
    void SetUpMeshes()
    {
        // The list is rebuilt on every SetUp. Only non-null materials that expose a _Dithering or
        // _Alpha property are kept.
        materials.Clear();
        foreach (var mr in renderers)
        {

            var mats = mr.sharedMaterials;
            foreach (var mat in mats)
            {
                if (mat == null)
                {
                    continue;
                }
                if (mat.HasProperty("_Dithering") || mat.HasProperty("_Alpha"))
                {
                    materials.Add(mat);
                }
            }
        }
    }
    void SetUpColliders()
    {
        // colliders must already be non-null here, because Clear is called on it directly.
        interactionColliders.Clear();
        colliders.Clear();
        Collider[] colis = GetComponentsInChildren<Collider>(true);
        foreach (Collider col in colis)
        {
            // Colliders on the ignore list or on Ignore Raycast keep their layer. Interact
            // colliders keep their layer and go to the interaction list, and all others move to
            // Construct. A second SetUp therefore lists the moved colliders again under colliders.
            if (!layerChangeIgnoreColliders.Contains(col) && col.gameObject.layer != LayerMask.NameToLayer("Ignore Raycast"))
            {
                if (col.gameObject.layer == LayerMask.NameToLayer("Interact"))
                {
                    interactionColliders.Add(col);
                }
                else
                {
                    colliders.Add(col);
                    // Change layer to construct to mute collider and stop raycast hitting
                    col.gameObject.layer = LayerMask.NameToLayer("Construct");
                }
            }
        }
    }
    public void Delete()
    {
        OnDelete.Invoke();
    }

    public void SetupCheddarHighlight()
    {

        // Adds the component only if it is missing, so repeated calls reuse the existing one.
        if (!GetComponent<CheddarHighlight>())
        {
            gameObject.AddComponent<CheddarHighlight>();
        }

        cheddarHighlight = GetComponent<CheddarHighlight>();

        // With an occluder, both lists are replaced from its renderers. Without one, outline
        // filters come from the tinge renderers only when tinge has entries and outline is empty.
        // Any other state logs an error, including when both lists are already filled.
        if (occluder)
        {
            cheddarHighlight.meshesToOutline.Clear();
            cheddarHighlight.meshesToOutline.AddRange(occluder.meshRenderers.Select(x => x.GetComponent<MeshFilter>()));

            cheddarHighlight.renderersToTinge.Clear();
            cheddarHighlight.renderersToTinge.AddRange(occluder.meshRenderers);
        }
        else if (cheddarHighlight.renderersToTinge.Count > 0 && cheddarHighlight.meshesToOutline.Count == 0)
        {
            cheddarHighlight.meshesToOutline.AddRange(cheddarHighlight.renderersToTinge.Select(x => x.GetComponent<MeshFilter>()));
        }
        else
        {
            Debug.LogErrorFormat("{0} has no occluder to automatically set outline and tinge renderers and filters. Setup manually", name);
        }
    }

    public void ManualOverlapCheck()
    {
        // Does nothing when no contextual manager is assigned.
        if(contextualManager != null)
        {
            contextualManager.CheckForOverlaps();
        }
    }
}
