/*
 * Rebinds this object's skinned mesh to the target's skeleton: Start gathers every bone under the
 * target's skinned renderers into a name map, then swaps each bone of the local
 * SkinnedMeshRenderer for the target bone with the same name.
 */
using UnityEngine;
using System.Collections.Generic;

public class Equipmentizer : MonoBehaviour
{
    public GameObject target;

    void Start()
    {
        var boneMap = new Dictionary<string, Transform>();
        GetAllSkinnedMeshRenderers(ref boneMap);
        var newRig = GetComponent<SkinnedMeshRenderer>();

        var bones = new Transform[newRig.bones.Length];
        for (int i = 0; i < newRig.bones.Length; i++)
        {
            var oldBone = newRig.bones[i].gameObject;
            // A name with no match leaves null in that slot, since TryGetValue writes the default
            // value when it fails.
            if (!boneMap.TryGetValue(oldBone.name, out bones[i]))
                Debug.Log("Unable to map bone \"" + oldBone.name + "\" to target skeleton.");
        }

        newRig.bones = bones;
    }

    void GetAllSkinnedMeshRenderers(ref Dictionary<string, Transform> map)
    {
        SkinnedMeshRenderer[] allRenderers = target.GetComponentsInChildren<SkinnedMeshRenderer>();
        Dictionary<string, Transform> boneMap = new Dictionary<string, Transform>();

        foreach (SkinnedMeshRenderer smr in allRenderers)
        {
            foreach (var bone in smr.bones)
            {
                // The first bone seen with a given name wins; later duplicates are ignored.
                if (!boneMap.ContainsKey(bone.gameObject.name))
                    boneMap[bone.gameObject.name] = bone;
            }
        }
        map = boneMap;
    }
}
