/*
 * Base for components that act on a received signal. ReadSignal stores the signal, calls the
 * subclass's Activate only when it is true, then forwards it to every Mechanism in trailerOutputs.
 * The Outputs and Inputs lists are held but not used for forwarding, so a cycle among
 * trailerOutputs recurses without end.
 */
using System.Collections.Generic;

using UnityEngine;

namespace GarneZo.Logic
{
    

public abstract class Mechanism : MonoBehaviour, IInput, IOutput
{
    [SerializeField]
    protected bool _signal = false;    //serialized for nested play mode testing
    [SerializeField]
    protected List<IOutput> _outputs;    //serialized for nested play mode testing
    [SerializeField]
    protected List<IInput> _inputs;    //serialized for nested play mode testing
    public Mechanism[] trailerOutputs;

    abstract protected void Activate();


    public bool Signal { get { return _signal; } set { _signal = value; } }
    public List<IOutput> Outputs { get { return _outputs; } set { _outputs = value; } }
    public List<IInput> Inputs { get { return _inputs; } set { _inputs = value; } }


    virtual protected void Awake()
    {
    }

    virtual protected void Update()
    {
    }

    /// <summary>
    /// A false signal still propagates, so trailers receive it too, but Activate is not called.
    /// </summary>
    virtual public void ReadSignal(bool input)
    {
        Signal = input;

        if (Signal == true)
            Activate();

        OutputSignal();
    }

    public void OutputSignal()
    {
        foreach (Mechanism trailerOutput in trailerOutputs)
            trailerOutput.ReadSignal(Signal);
    }
    
    public Transform GetTransform()
    {
        return transform;
    }
}

}
