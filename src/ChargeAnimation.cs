/*
 * Asset holding a charge clip, its hold clip and curves for charge speed and aim.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Attacks/Charge Animation")]
public class ChargeAnimation : ScriptableObject
{
    [Header("Charge Attack Settings")]
    public AnimationClip chargeClip;
    public AnimationClip chargeHoldClip;

    public AnimationCurve chargeSpeed;
    public AnimationCurve chargeAim;
}
