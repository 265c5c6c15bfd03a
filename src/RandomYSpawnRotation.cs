/*
 * Sets a random yaw on start. Integer Random.Range excludes rotationRange, so the default gives 0
 * to 359 degrees.
 */
using UnityEngine;

public class RandomYSpawnRotation : MonoBehaviour
{
    #region Variables

    public int rotationRange = 360;

    #endregion

    #region Unity Built-in Methods

    private void Start()
    {
        transform.rotation = Quaternion.Euler(new Vector3(0, Random.Range(0, rotationRange), 0));
    }

    #endregion
}
