/*
 * On Awake, gathers the zone's Rigidbody, its ambient and music zone children, and its colliders
 * and mesh renderers. It turns every collider on this object and its children into a trigger. In
 * the editor, it draws a red gizmo line to each collider.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ZoneController : MonoBehaviour
{
    public bool showTriggers;
    public Collider[] triggers;
    public MeshRenderer[] renderers;
    public Rigidbody RB;

    public AmbientZone ambience;
    public MusicZone music;

    void Awake()
    {
        GetComponentsAndReferences();
    }

    void GetComponentsAndReferences()
    {
        RB = GetComponent<Rigidbody>();
        // Passing true includes inactive children, unlike the collider and renderer searches
        // below.
        ambience = GetComponentInChildren<AmbientZone>(true);
        music = GetComponentInChildren<MusicZone>(true);
        triggers = GetComponentsInChildren<Collider>();
        renderers = GetComponentsInChildren<MeshRenderer>();

        foreach (var obj in triggers)
        {
            obj.isTrigger = true;
        }
    }

    void ShowTriggers()
    {
        foreach (var obj in renderers)
            obj.enabled = showTriggers;
    }

    //Debugging purposes.
    #region Debugging
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        foreach (var obj in triggers)
            Gizmos.DrawLine(transform.position, obj.transform.position);
    }
    #endregion
}
