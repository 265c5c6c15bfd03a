using System.Collections.Generic;

using UnityEngine;

namespace GarneZo.Logic
{

public abstract class CircuitNode : MonoBehaviour
{
    [SerializeField]
    protected List<CircuitNode> _outputs = new List<CircuitNode>();
    /// <summary>
    /// Builds a fresh set on every call, so duplicate entries in _outputs are signalled only once.
    /// </summary>
    public HashSet<CircuitNode> outputs { get { return new HashSet<CircuitNode>(_outputs); } }

    abstract public HashSet<CircuitNode> inputs { get; }

    abstract public bool Evaluate();

    virtual public bool state { get { return Evaluate(); } }

    /// <summary>
    /// A signal source output takes this node's state; other outputs pass the change on. Outputs
    /// must not loop back to this node, or the recursion never ends.
    /// </summary>
    public void OutputSignal()
    {
        foreach (CircuitNode output in outputs)
            if (output is SignalSource source)
                source.SetSignal(state);
            else
                output.OutputSignal();
    }
}

}
