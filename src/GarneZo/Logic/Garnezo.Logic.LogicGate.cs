/*
 * A gate that works through IInput and IOutput lists. Reading any signal makes it push its Signal
 * to each entry in Outputs, and Signal is computed fresh by the subclass's Evaluate each time.
 * hashInputs is a separate list, filled one entry at a time from toAdd and emptied from toRemove.
 */
using System.Collections.Generic;

using UnityEngine;

namespace GarneZo.Logic
{

public abstract class LogicGate : MonoBehaviour, IInput, IOutput
{
    public bool _signal = false;
    [SerializeField]
    protected List<IOutput> _outputs;
    public List<IInput> hashInputs = new List<IInput>();
    protected List<IInput> _inputs;

    public IInput toAdd;
    public IInput toRemove;
    protected abstract bool Evaluate();

    public bool Signal
    {
        // The getter never returns _signal; it evaluates again on every read.
        get { return Evaluate(); }
        set { _signal = Evaluate(); }
    }
        
    public List<IOutput> Outputs
    {
        get { return _outputs; }
        set { _outputs = value; }
    }
    public List<IInput> Inputs
    {
        get { return _inputs; }
        set { _inputs = value; }
    }

    void AddInput()
    {
        // A duplicate is skipped, and toAdd then stays set.
        if (hashInputs.Contains(toAdd))
            return;

        hashInputs.Add(toAdd);
        toAdd = null;
    }

    void RemoveInput()
    {
        if (hashInputs.Contains(toRemove) == false)
            return;

        hashInputs.Remove(toRemove);
        toRemove = null;
    }

    /// <summary>
    /// The incoming value is not stored; what goes out comes from Evaluate over the gate's own
    /// inputs.
    /// </summary>
    public void ReadSignal(bool input)
    {
        Evaluate();
        OutputSignal();
    }

    public void OutputSignal()
    {
        foreach (IOutput output in Outputs)
            output.ReadSignal(Signal);
    }

    public Transform GetTransform()
    {
        return transform;
    }
}

}
