using System.Collections.Generic;
using UnityEngine;

namespace GarneZo.Logic
{
    /// <summary>
    /// Signal sink: reads the signal of the inputs wired to it.
    /// </summary>
    public interface IOutput
    {
        List<IInput> Inputs { get; set; }

        void ReadSignal(bool input);

        Transform GetTransform();
    }
}
