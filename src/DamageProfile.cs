/*
 * Serializable bundle of a damage amount, crit flag, three ratios and push direction.
 */
using UnityEngine;

[System.Serializable]
public class DamageProfile
{
    public float DMG;
    public bool isCrit;
    public float[] ratios = new float[3];
    public Vector3 pushDir = Vector3.zero;
}
