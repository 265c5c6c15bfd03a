/*
 * Draws outlines around registered objects after the main camera renders. Callers add and remove
 * entries through the static Outline and StopOutline methods, and every manager instance reads
 * from that same shared list. In OnRenderObject, each entry gets its mesh drawn once with the
 * depth material and then eight more times with the outline material, each time pushed along a
 * different screen direction. An entry can supply a skinned renderer, a set of mesh filters, or a
 * mesh with a reference transform. Start must copy the two materials before any frame is drawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheddarHighlightManager : MonoBehaviour
{
    [SerializeField] private Material applyOutline;
    [SerializeField] private Material addDepth;

    private Material outlineMat;
    private Material depthMat;
    /// <summary>
    /// The eight directions are the four axes and the four diagonals, and all of them have length
    /// 1. Each diagonal component is INV_SQRT2, which is about 1/√2, so for example (0.70711,
    /// 0.70711) has length of about 1.
    /// </summary>
    private Vector4[] offsets = new Vector4[8]
    {
        new(0f, 1f), new(1f, 0f), new(0f, -1f), new(-1f, 0f), new(-INV_SQRT2, INV_SQRT2), new(INV_SQRT2, INV_SQRT2), new(INV_SQRT2, -INV_SQRT2), new(-INV_SQRT2, -INV_SQRT2),
    };

    /// <summary>
    /// The list is static, so it is shared by every manager instance and by all callers, whether or
    /// not a manager exists yet.
    /// </summary>
    private static List<CheddarHighlightOutlineData> outlineData = new List<CheddarHighlightOutlineData>();

    private const float INV_SQRT2 = .70711f;

    #region OutlineDataProperties
    public static void Outline(CheddarHighlightOutlineData data)
    {
        // The Contains check keeps each entry in the list only once, so an entry is never outlined
        // twice in the same frame.
        if (!outlineData.Contains(data)) outlineData.Add(data);
    }

    public static void StopOutline(CheddarHighlightOutlineData data)
    {
        // Removing an entry that is not in the list does nothing.
        if (outlineData.Contains(data)) outlineData.Remove(data);
    }
    #endregion

    void Start()
    {
        // Working on copies means the SetColor and SetVector calls below change these instances
        // and leave the serialized assets as they are.
        outlineMat = new Material(applyOutline);
        depthMat = new Material(addDepth);
    }

    void OnDestroy()
    {
        if (outlineMat)
        {
            Destroy(outlineMat);
            outlineMat = null;
        }
        if (depthMat)
        {
            Destroy(depthMat);
            depthMat = null;
        }
    }

    void OnRenderObject()
    {
        // Camera.current is the camera that is rendering right now, so any camera not tagged
        // MainCamera draws no outlines.
        if (Camera.current.tag != "MainCamera") return;

        float aspectRaio = Camera.current.aspect;

        foreach (var data in outlineData)
        {
            if (data.skinnedRend != null)
            {
                // The mesh is baked again every frame so it matches the current skinned pose, and
                // it is destroyed once all nine draws for this entry are done.
                Mesh bakeMesh = new();
                data.skinnedRend.BakeMesh(bakeMesh);

                // For each mesh, the depth pass is drawn at the mesh's own position before any of
                // the shifted outline passes.
                depthMat.SetPass(0);
                Graphics.DrawMeshNow(bakeMesh, data.skinnedRend.localToWorldMatrix);

                Material mat = outlineMat;

                mat.SetColor("_OutlineColor", data.outlineColor);

                Vector3 offset;
                foreach (var item in offsets)
                {
                    // The Vector4 becomes a Vector3 here, which drops w. As a worked example, an
                    // outlineWidth of 100 turns direction (0, 1) into (0, 1), and an aspect ratio
                    // of 1.5 then makes it (0, 1.5).
                    offset = item * (data.outlineWidth / 100);
                    // The y part is multiplied by the camera aspect ratio, which is width divided
                    // by height.
                    offset.y *= aspectRaio;
                    mat.SetVector("_OutlineDirection", offset);

                    mat.SetPass(0);
                    Graphics.DrawMeshNow(bakeMesh, data.skinnedRend.localToWorldMatrix);
                }

                Destroy(bakeMesh);
            }
            // This is an if and not an else if, so an entry that has both a skinned renderer and
            // mesh filters gets both outlined.
            if (data.animatedMeshFilters != null && data.animatedMeshFilters.Length > 0)
            {
                // Every filter gets its depth pass before any filter gets its outline passes.
                foreach (var item in data.animatedMeshFilters)
                {
                    depthMat.SetPass(0);
                    Graphics.DrawMeshNow(item.mesh, item.transform.localToWorldMatrix);
                }
                foreach (var item in data.animatedMeshFilters)
                {
                    Material mat = outlineMat;
                    mat.SetColor("_OutlineColor", data.outlineColor);

                    Vector3 offset;
                    foreach (var item2 in offsets)
                    {
                        offset = item2 * (data.outlineWidth / 100);
                        offset.y *= aspectRaio;
                        mat.SetVector("_OutlineDirection", offset);

                        mat.SetPass(0);
                        Graphics.DrawMeshNow(item.mesh, item.transform.localToWorldMatrix);
                    }
                }
                // The continue skips the outlineMesh branch below for any entry that has mesh
                // filters.
                continue;
            }
            // This branch is reached only when animatedMeshFilters is null or empty.
            if (data.refTransform != null && data.outlineMesh != null)
            {
                depthMat.SetPass(0);
                Graphics.DrawMeshNow(data.outlineMesh, data.refTransform.localToWorldMatrix);

                Material mat = outlineMat;
                mat.SetColor("_OutlineColor", data.outlineColor);

                Vector3 offset;
                foreach (var item in offsets)
                {
                    offset = item * (data.outlineWidth / 100);
                    offset.y *= aspectRaio;
                    mat.SetVector("_OutlineDirection", offset);

                    mat.SetPass(0);
                    Graphics.DrawMeshNow(data.outlineMesh, data.refTransform.localToWorldMatrix);
                }
            }
        }
    }
}
