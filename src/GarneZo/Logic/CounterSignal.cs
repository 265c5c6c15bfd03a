/*
 * Counts true inputs up and false inputs down, and reports on once the count reaches the
 * requirement, for example 10 of 10.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GarneZo.Logic
{
    public class CounterSignal : SignalSource
    {
        public override bool state { get { return count >= requirement; } }
        public int requirement = 10;

        public int count = 0;

        public override void SetSignal(bool targetState)
        {
            count += targetState ? 1 : -1;
            base.SetSignal(state);
        }
    }
}
