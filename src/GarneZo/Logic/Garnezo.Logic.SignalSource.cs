/*
 * Circuit node with no inputs whose state is a stored flag. SetSignal stores the flag, plays the
 * matching Stem sound when its ID isn't None, fires OnActivate or OnDeactivate, then pushes the
 * state through OutputSignal.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using Stem;

namespace GarneZo.Logic
{

public class SignalSource : CircuitNode
{
    protected bool _state;
    [SoundID]
    public ID activateSFX;
    [SoundID]
    public ID deactivateSFX;  

    public UnityEvent OnActivate;
    public UnityEvent OnDeactivate;

    public override bool state { get { return Evaluate(); } }
    public override HashSet<CircuitNode> inputs { get { return new HashSet<CircuitNode>(); } }

    public override bool Evaluate()
    {
        return _state;
    }

    /// <summary>
    /// Runs even when the value is unchanged, so sounds, events and output repeat on every call.
    /// </summary>
    virtual public void SetSignal(bool targetState)
    {
        _state = targetState;

        if (state)
        {
            if (activateSFX != ID.None)
                SoundManager.Play3D(activateSFX, transform.position);
            
            OnActivate.Invoke();
        }
        else
        {
            if (deactivateSFX != ID.None)
                SoundManager.Play3D(deactivateSFX, transform.position);

            OnDeactivate.Invoke();
        }

        OutputSignal();
    }
}

}
