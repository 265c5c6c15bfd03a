// Stand-in for Time of Day (TOD_Components): the sky's parts that scripts reach.
using UnityEngine;

/// <summary>References to the parts of the sky dome.</summary>
public class TOD_Components : MonoBehaviour
{
    /// <summary>The GameObject of the sun and moon light.</summary>
    public GameObject Light;

    /// <summary>The parent of the cloud billboards.</summary>
    public Transform BillboardTransform;
}
