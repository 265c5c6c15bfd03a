/*
 * Gives the object one random uniform scale between minScale and maxScale when it starts.
 */
using UnityEngine;

public class RandomScaleOnSpawn : MonoBehaviour
{
    #region Variables

    public float minScale;
    public float maxScale;

    #endregion

    #region Unity Built-in Methods

    private void Start()
    {        
        float scalar = Random.Range(minScale, maxScale);
        GetComponent<Transform>().localScale = new Vector3(scalar, scalar, scalar);
    }

    #endregion
}
