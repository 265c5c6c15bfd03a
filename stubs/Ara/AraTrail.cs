// Stand-in for Ara Trails (Ara): AraTrail keeps whether it emits; nothing is drawn.
using UnityEngine;

namespace Ara
{
    /// <summary>A trail renderer; only the emit switch is kept.</summary>
    public class AraTrail : MonoBehaviour
    {
        public bool emit = true;
    }
}
