/*
 * Counts the zones that callers report and raises OnActivate or OnDeactivate when the count
 * crosses minRequired.
 */
using UnityEngine;
using UnityEngine.Events;

public class CollisionCounter : MonoBehaviour
{
    public int       activeZones;
    public int       minRequired;
    public bool      active;
    public UnityEvent OnActivate;
    public UnityEvent OnDeactivate;

    public void UpdateCollisions(int increment)
    {
        activeZones += increment;

        // With minRequired 2, going from 1 to 2 activates and going from 2 to 1 deactivates;
        // reaching 0 always deactivates an active counter.
        if (activeZones >= minRequired && !active)
        {
            active = true;
            OnActivate.Invoke();
        }
        else if ((activeZones == 0 || activeZones < minRequired) && (active))
        {
            active = false;
            OnDeactivate.Invoke();
        }
    }
}
