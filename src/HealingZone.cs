/*
 * A trigger volume that heals whatever enters it, through EventHandler.OnHeal with healCap as the
 * cap. It heals once on entry, again every tickRate seconds while a body stays, and once on exit.
 * healedObjects stores root transforms, so a body with several colliders is healed once per tick
 * and not once per collider. When lifeTime is positive, the zone deactivates or destroys itself
 * that many seconds after being enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealingZone : MonoBehaviour
{
    public int healOnEnter;
    public int healOnStay = 10;
    public int healOnExit;
    public int healCap = 100;
    public float tickRate = 1.00f;
    public float nextTick;
    public bool destroyAfterTimeout;
    public int lifeTime;
    private HashSet<Transform> healedObjects = new HashSet<Transform>();

    
    private void OnEnable()
    {
        // Every enable schedules its own timeout, counted in whole seconds.
        if (lifeTime > 0)
            Invoke("DelayedDeactivate", lifeTime);
    }

    private void DelayedDeactivate()
    {
        if(destroyAfterTimeout)
        {
            Destroy(gameObject);
            return;
        }
       
        gameObject.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!ValidHealTarget(other)) return;
        EventHandler.OnHeal(other.transform.root.gameObject, healOnEnter, healCap);
    }

    private void OnTriggerStay(Collider other)
    {
        // The set is cleared only here, so entry and exit heals share one tick window with stay
        // heals. An exit in the same tick as a stay heal is skipped.
        if (Time.time > nextTick)
        {
            nextTick = Time.time + tickRate;
            healedObjects.Clear();
        }
        if (!ValidHealTarget(other)) return;
        EventHandler.OnHeal(other.transform.root.gameObject, healOnStay, healCap);
    }

    private void OnTriggerExit(Collider other)
    {
        if (!ValidHealTarget(other)) return;
        EventHandler.OnHeal(other.transform.root.gameObject, healOnExit, healCap);
    }

    /// <summary>
    /// Returns true only the first time a root is seen since the last clear, and records it as it
    /// does so.
    /// </summary>
    private bool ValidHealTarget(Collider other)
    {
        Transform root = other.transform.root;
        if (healedObjects.Contains(root)) return false;

        healedObjects.Add(root);
        return true;
    }
}
