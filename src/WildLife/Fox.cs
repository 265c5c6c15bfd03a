/*
 * Makes a fox a hunter: before idling or roaming, it looks for a rabbit to chase, and a chase it
 * finds replaces that tick's behaviour.
 */
using UnityEngine;

namespace WildLife
{
    [AddComponentMenu("Wild Life/Fox")]
    public class Fox : Creature
    {
        protected override void Awake()
        {
            // The kind is set before base.Awake, which runs the setup that depends on it.
            m_Kind = Kind.Fox;
            base.Awake();
        }

        protected override void IdleBehaviour()
        {
            if (CheckForPreys())
            {
                return;
            }
            base.IdleBehaviour();
        }

        protected override void RoamingBehaviour()
        {
            if (CheckForPreys())
            {
                return;
            }
            base.RoamingBehaviour();
        }

        protected override void Stop()
        {
            _currentPrey = null;
            base.Stop();
        }

    }
}
