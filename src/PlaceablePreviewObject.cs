/*
 * Builds one combined ghost mesh for a PlaceableObject being placed, swaps its material between
 * the valid and invalid materials, and draws the object's build-setting box volumes as editor
 * gizmos. CreateGhostObject chooses the skin's override meshes or the object's preview renderers
 * and combines every submesh into a new Mesh on meshFilter. It then stores the object, which
 * buildSettings and OnDrawGizmos read from. OnEnable sets the invalid material, so a re-enabled
 * preview shows as invalid until SetValidity is called. The drawMask flags pick which volume
 * groups are drawn.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
[System.Serializable]
public class PlaceablePreviewObject : MonoBehaviour
{
    public Mesh cubeMesh;
    public PlaceableObject previewObject;
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;
    public Material valid;
    public Material invalid;

    /// <summary>
    /// Null until CreateGhostObject has run; OnDrawGizmos returns before reading it in that case.
    /// </summary>
    protected BuildSettings buildSettings { get { return (previewObject ? previewObject.buildSettings : null); } }

    private void OnEnable()
    {
        // Guarded because meshRenderer may be unassigned; when it is set, each enable starts from
        // the invalid look.
        if (meshRenderer)
            meshRenderer.material = invalid;
    }

    /// <summary>
    /// previewObject is assigned only after the mesh is built, so during the build the gizmos still
    /// use the previous object.
    /// </summary>
    public virtual void CreateGhostObject(PlaceableObject pO)
    {
        if (pO.currentSkin.overrideDisplayMesh)
            UseOverrideMeshes(pO);
        else UseDefaultSkinMeshes(pO);

        previewObject = pO;
    }

    private void UseDefaultSkinMeshes(PlaceableObject pO)
    {
        // Renderers whose name contains "TMP" are skipped, which keeps those meshes out of the
        // ghost.
        MeshRenderer[] meshRenderers = pO.GetPreviewMeshes();
        List<CombineInstance> cInstances = new List<CombineInstance>(meshRenderers.Length);

        for (int i = 0; i < meshRenderers.Length; i++)
        {
            if (!meshRenderers[i].name.Contains("TMP"))
            {
                // The renderer's GameObject must also carry a MeshFilter; a filter with no
                // sharedMesh adds nothing.
                Mesh mesh = meshRenderers[i].GetComponent<MeshFilter>().sharedMesh;
                if (mesh)
                {
                    for (int s = 0; s < mesh.subMeshCount; s++)
                    {
                        // Each submesh becomes its own instance, baked with the renderer's world
                        // matrix; for example, renderers with 2 and 1 submeshes give 3 instances.
                        cInstances.Add(new CombineInstance
                        {
                            mesh = mesh,
                            subMeshIndex = s,
                            transform = meshRenderers[i].transform.localToWorldMatrix
                        });
                    }
                }

            }
        }
        // A new Mesh is created on each call, and CombineMeshes is called with its defaults, so
        // all instances merge into one submesh drawn with the single preview material.
        meshFilter.mesh = new Mesh();
        meshFilter.mesh.CombineMeshes(cInstances.ToArray());
    }
    private void UseOverrideMeshes(PlaceableObject pO)
    {
        // Null override entries are skipped, and every instance uses the object's local position,
        // rotation and scale rather than a per-renderer world matrix.
        List<CombineInstance> cInstances = new List<CombineInstance>(pO.currentSkin.overrideMeshes.Length);

        for (int i = 0; i < pO.currentSkin.overrideMeshes.Length; i++)
        {
            if (pO.currentSkin.overrideMeshes[i])
            {
                for (int s = 0; s < pO.currentSkin.overrideMeshes[i].subMeshCount; s++)
                {
                    cInstances.Add(new CombineInstance
                    {
                        mesh = pO.currentSkin.overrideMeshes[i],
                        subMeshIndex = s,
                        transform = Matrix4x4.TRS(pO.transform.localPosition, pO.transform.localRotation, pO.transform.localScale)
                    });
                }
            }
        }
        meshFilter.mesh = new Mesh();
        meshFilter.mesh.CombineMeshes(cInstances.ToArray());
    }

    public virtual void SetValidity(bool state)
    {
        // true selects valid and false selects invalid.
        meshRenderer.material = (state ? valid : invalid);
    }

    /// <summary>
    /// Bit flags: All is -1, which sets every bit so each check below passes, and None is 0, which
    /// fails them all.
    /// </summary>
    [System.Flags]
    public enum DrawMask
    {
        All = -1,
        None = 0,
        Terrain = 1 << 0,
        Seperator = 1 << 1,
        Obstruction = 1 << 2,
        PlayerCheck = 1 << 3,
        Contacts = 1 << 4,
    }

    public DrawMask drawMask = DrawMask.All;

    /// <summary>
    /// Each enabled group draws every BoxCastInfo as cubeMesh at its position taken to world space,
    /// turned by CastOrientation and scaled by size, plus half-unit axis rays: blue forward, red
    /// right, green up. The box fill is green for terrain, faint white for separators, red for
    /// obstructions, magenta for player checks and blue for contacts.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (previewObject == null)
            return;

        if ((drawMask & DrawMask.Terrain) != 0)
        {
            foreach (BoxCastInfo bCInfo in buildSettings.terrainVolumes)
            {
                Gizmos.color = new Color(0, 1, 0, 0.5f);
                Vector3 pos = transform.TransformPoint(bCInfo.position);
                Quaternion caseOrientation = (bCInfo.CastOrientation(transform));
                Gizmos.DrawMesh(cubeMesh, pos, caseOrientation, bCInfo.size);
                Gizmos.color = Color.blue;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.forward * 0.5f);
                Gizmos.color = Color.red;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.right * 0.5f);
                Gizmos.color = Color.green;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.up * 0.5f);
            }
        }
        if ((drawMask & DrawMask.Seperator) != 0)
        {
            foreach (BoxCastInfo bCInfo in buildSettings.buildSeperator)
            {
                Gizmos.color = new Color(1, 1, 1, 0.125f);
                Vector3 pos = transform.TransformPoint(bCInfo.position);
                Quaternion caseOrientation = (bCInfo.CastOrientation(transform));
                Gizmos.DrawMesh(cubeMesh, pos, caseOrientation, bCInfo.size);
                Gizmos.color = Color.blue;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.forward * 0.5f);
                Gizmos.color = Color.red;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.right * 0.5f);
                Gizmos.color = Color.green;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.up * 0.5f);
            }
        }
        if ((drawMask & DrawMask.Obstruction) != 0)
        {
        foreach (BoxCastInfo bCInfo in buildSettings.checkVolumes)
            {
                Gizmos.color = new Color(1,0, 0, 0.5f);
                Vector3 pos = transform.TransformPoint(bCInfo.position);
                Quaternion caseOrientation = (bCInfo.CastOrientation(transform));
                Gizmos.DrawMesh(cubeMesh, pos, caseOrientation, bCInfo.size);
                Gizmos.color = Color.blue;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.forward * 0.5f);
                Gizmos.color = Color.red;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.right * 0.5f);
                Gizmos.color = Color.green;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.up * 0.5f);
            }
        }
        // playerVolumes may be null, and then this group is skipped.
        if ((drawMask & DrawMask.PlayerCheck) != 0 && buildSettings.playerVolumes != null)
        {
            foreach (BoxCastInfo bCInfo in buildSettings.playerVolumes)
            {
                Color c = Color.magenta;
                c.a = 0.5f;
                Gizmos.color = c;
                
                Vector3 pos = transform.TransformPoint(bCInfo.position);
                Quaternion caseOrientation = (bCInfo.CastOrientation(transform));
                Gizmos.DrawMesh(cubeMesh, pos, caseOrientation, bCInfo.size);
                Gizmos.color = Color.blue;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.forward * 0.5f);
                Gizmos.color = Color.red;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.right * 0.5f);
                Gizmos.color = Color.green;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.up * 0.5f);
            }
        }

        if ((drawMask & DrawMask.Contacts) != 0)
        {
            foreach (BoxCastInfo bCInfo in buildSettings.contactVolumes)
            {
                Gizmos.color = new Color(0, 0, 1, 0.5f);
                Vector3 pos = transform.TransformPoint(bCInfo.position);
                Quaternion caseOrientation = (bCInfo.CastOrientation(transform));
                Gizmos.DrawMesh(cubeMesh, pos, caseOrientation, bCInfo.size);
                Gizmos.color = Color.blue;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.forward * 0.5f);
                Gizmos.color = Color.red;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.right * 0.5f);
                Gizmos.color = Color.green;
                Gizmos.DrawRay(pos, caseOrientation * Vector3.up * 0.5f);
            }
        }
    }
}
