/*
 * Holds a box cast's position, size and an extra Euler rotation that CastOrientation adds to a
 * transform's rotation.
 */
using UnityEngine;
[System.Serializable]
public class BoxCastInfo
{
    public Vector3 position;
    public Vector3 orientation;
    public Vector3 size;
    public Quaternion CastOrientation(Transform t) { return Quaternion.Euler(t.eulerAngles + orientation); }
}
