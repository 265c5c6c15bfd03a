// Stand-in for FIMSpace Jiggling: FJiggling_Simple and FJiggling_Grow keep their settings; nothing moves.
using UnityEngine;

namespace FIMSpace.Jiggling
{
    /// <summary>A one-shot wobble of the object; only the tilt value is kept.</summary>
    public class FJiggling_Simple : MonoBehaviour
    {
        public float JiggleTiltValue = 1f;

        public void StartJiggle()
        {
        }
    }

    /// <summary>A wobbling grow or shrink of the object; only the speed is kept.</summary>
    public class FJiggling_Grow : MonoBehaviour
    {
        public float GrowShrinkSpeed = 1f;

        public void StartGrowing()
        {
        }

        public void StartShrinking()
        {
        }
    }
}
