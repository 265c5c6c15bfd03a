using System.Collections.Generic;
using System.Linq;

namespace GarneZo.Logic
{

public class KillCounter : SignalSource
{
    public HashSet<Health> killables = new HashSet<Health>();

    bool trackingKills;

    /// <summary>
    /// True when no non-null, active killable remains; an empty set gives true.
    /// </summary>
    public override bool state
    {
        get { return killables.Where(x => x != null && x.gameObject.activeSelf ).Count() == 0; }
    }

    void RemoveInactiveEnemies()
    {
        // Removal goes by HP, while state goes by activeSelf.
        killables.RemoveWhere(x => x == null || x.HP <= 0);
        if (state)
        {
            SetSignal(false);
            base.SetSignal(true);
        }
    }
    
    /// <summary>
    /// Starts or stops the polling; the base signal plays once every tracked enemy is gone.
    /// Polling starts after one second and repeats each second.
    /// </summary>
    public override void SetSignal(bool targetState)
    {
        if (trackingKills == targetState)
            return;

        trackingKills = targetState;

        if (trackingKills)
        {
            // Called by name, so renaming the method stops the polling.
            InvokeRepeating("RemoveInactiveEnemies", 1, 1);
        }
        else
        {
            CancelInvoke("RemoveInactiveEnemies");
        }
    }

}

}
