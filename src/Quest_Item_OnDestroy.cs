/*
 * A marker component that runs in edit mode and holds a single public isdestroying flag.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("")]
[DisallowMultipleComponent]
[ExecuteInEditMode]
public class Quest_Item_OnDestroy : MonoBehaviour
{
    public bool isdestroying = false;
}
