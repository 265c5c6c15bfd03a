/*
 * Serializable record linking a hold type to a target transform and a follower transform, with an
 * inspector-only label readable through name.
 */
using UnityEngine;

[System.Serializable]
public class ItemSnapPoint
{
    public HoldType holdType;

    [Tooltip("This string is for the sake of the inspector only and serves no purpose")]
    [SerializeField] private string snapPointName = "";
    [Tooltip("The bone or other target that the item needs to snap to. usually deeply nested")]
    public Transform target;
    [Tooltip("The object that will copy the position and rotation of the target for ease of use")]
    public Transform follower;
    public string name { get { return snapPointName; } }
}
