/*
 * Circuit node with one serialized input, reported as a one-element set on each read; a null
 * _input is still added to that set.
 */
using System.Collections.Generic;

namespace GarneZo.Logic
{

public abstract class OneToMany : CircuitNode
{
    [UnityEngine.SerializeField]
    public CircuitNode _input;

    public override HashSet<CircuitNode> inputs
    {
        get
        {
            HashSet<CircuitNode> inputSet = new HashSet<CircuitNode>();

            inputSet.Add(_input);

            return inputSet;
        }
    }
}

}
