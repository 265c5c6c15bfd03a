/*
 * Evaluates a many-input node as the gate chosen by type. It indexes a new array of the seven
 * functions with the enum's integer value, so LogicType's integers select in the order AND, OR,
 * XOR, NAND, NOR, XNOR, NOT.
 */
using System.Collections.Generic;

namespace GarneZo.Logic
{

public class LogicGates : ManyToMany
{
    public LogicType type;
    delegate bool LogicFunction();
    LogicFunction[] logicFunctions { get { return new LogicFunction[] { AND, OR, XOR, NAND, NOR, XNOR, NOT }; } }

    public override bool Evaluate()
    {
        return logicFunctions[(int)type].Invoke();
    }
    
    bool AND()
    {
        // Needs at least two distinct inputs, since the set drops duplicates; a null input or any
        // false one makes the result false.
        if (inputs.Count < 2) return false;

        foreach (CircuitNode input in inputs)
            if (input == null || input.state == false)
                return false;

        return true;
    }

    bool OR()
    {
        foreach (CircuitNode input in inputs)
            if (input != null && input.state)
                return true;

        return false;
    }


    /// <summary>
    /// True when an odd number of non-null inputs are on; for example, three on gives 3 % 2 = 1,
    /// which is true.
    /// </summary>
    bool XOR()
    {
        int count = 0;


        foreach (CircuitNode input in inputs)
            if (input != null && input.state)
                count++;


        if (count % 2 != 0)
            return true;

        return false;
    }


    /// <summary>
    /// True with fewer than two inputs, because AND is false then.
    /// </summary>
    bool NAND()
    {
        return !AND();
    }

    bool NOR()
    {
        return !OR();
    }

    bool XNOR()
    {
        return !XOR();
    }

    bool NOT()
    {
        // No inputs gives true; otherwise the first input in the set's enumeration order is
        // negated.
        if (this.inputs.Count > 0 == false)
            return true;

        List<CircuitNode>inputs = new List<CircuitNode>(this.inputs);

        return !inputs[0].state;
    }

}

}
