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
        // The float overload includes both ends, and equal bounds give a fixed size.
        float scalar = Random.Range(minScale, maxScale);
        // The same factor on every axis keeps the proportions unchanged.
        Vector3 scale = new Vector3(scalar, scalar, scalar);
        GetComponent<Transform>().localScale = scale;
    }

    #endregion
}
