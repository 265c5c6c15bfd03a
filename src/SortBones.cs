/*
 * Swaps a child skinned mesh for another renderer's mesh and rebuilds its bone array by matching
 * bone names to transforms under this object.
 */
using System;
using UnityEngine;

public class SortBones : MonoBehaviour
{
    [SerializeField]
    SkinnedMeshRenderer original;
    private void Update()
    {
        // Pressing Space reapplies the serialized renderer.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            UpdateMeshRenderer(original);
        }
    }
    public void UpdateMeshRenderer(SkinnedMeshRenderer newMeshRenderer)
    {
        SkinnedMeshRenderer meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        meshRenderer.sharedMesh = newMeshRenderer.sharedMesh;
        // Includes inactive transforms. Where names repeat, Array.Find takes the first match, and
        // a missing name leaves a null bone.
        Transform[] originalBones = transform.GetComponentsInChildren<Transform>(true);
        Transform[] newBones = new Transform[newMeshRenderer.bones.Length];

        for (int boneOrder = 0; boneOrder < newMeshRenderer.bones.Length; ++boneOrder)
        {
            newBones[boneOrder] = Array.Find(originalBones, x => x.name == newMeshRenderer.bones[boneOrder].name);
        }

        meshRenderer.bones = newBones;
    }
}
