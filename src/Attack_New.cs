/*
 * Component holding only a serialized phase gradient, rotation curve, clip, damage ratios and
 * phase colours; it declares no methods.
 */
using UnityEngine;

public class Attack_New : MonoBehaviour
{
    [SerializeField]
    private Gradient phases;
    public AnimationCurve rotationStrength;

    [SerializeField]
    private AnimationClip clip;

    [SerializeField]
    private DamageRatios ratios = new DamageRatios();

    public Color off = Color.gray, on = Color.red, crit = Color.blue, chain = Color.green;

}
