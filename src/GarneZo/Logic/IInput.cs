using System.Collections.Generic;
using UnityEngine;

namespace GarneZo.Logic
{
    /// <summary>
    /// Signal source: holds a signal and pushes it to the outputs wired to it.
    /// </summary>
    public interface IInput
    {
        bool Signal { get; set; }

        List<IOutput> Outputs { get; set; }

        void OutputSignal();

        Transform GetTransform();
    }
}
