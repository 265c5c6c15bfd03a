/*
 * Serializable map from each ItemGroup to its animator override controller.
 */
using UnityEngine;

[System.Serializable]
public class AnimationOverrideDictionary : UnitySerializedDictionary<ItemGroup,AnimatorOverrideController> {}
