/*
 * Rabbit creature; only its kind is fixed before base setup.
 */
using UnityEngine;

namespace WildLife
{
    [AddComponentMenu("Wild Life/Rabbit")]
    public class Rabbit : Creature
    {
        protected override void Awake()
        {
            m_Kind = Kind.Rabbit;
            base.Awake();
        }
    }
}
