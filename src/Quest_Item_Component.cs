/*
 * Links a scene object to a quest template through the public m_Quest field, which Quest_Item
 * reads in Start. RequireComponent makes Unity add an InteractableObject and a MeshRenderer, both
 * of which Quest_Item uses, and the component also runs in edit mode.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Quest Components/Quest Item")]
[RequireComponent(typeof(InteractableObject), typeof(MeshRenderer))]
[DisallowMultipleComponent]
[ExecuteInEditMode]
public class Quest_Item_Component : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    private string objname;
    [HideInInspector]
    [SerializeField]
    private Quest_Item questitem;
    [SerializeField]
    private Quest_Item_Values questItemValues;
    private static bool quit = false;
    private bool invalidquestitem = false;
    [HideInInspector]
    public bool thisisdestroying = false;
    [HideInInspector]
    [SerializeField]
    private Quest_Item_OnDestroy questitemondestroy;
    [HideInInspector]
    [SerializeField]
    private InteractableObject interactable;

    public Quest_Template m_Quest;

    private static Quest_Item_Database qidb;
}
