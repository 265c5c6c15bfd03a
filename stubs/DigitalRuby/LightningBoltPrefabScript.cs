// Stand-in for Lightning Bolt Effect (DigitalRuby.ThunderAndLightning): the bolt's end points; nothing is drawn.
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    /// <summary>A lightning bolt drawn from Source to Destination while enabled.</summary>
    public class LightningBoltPrefabScript : MonoBehaviour
    {
        public GameObject Source;
        public GameObject Destination;
    }
}
