/*
 * Asset holding one attack's clips plus the curves and colour gradients sampled over normalized
 * clip time. The phases gradient marks attack windows by colour: GetCritWindowDuration and
 * IsInFirstInactivePhase scan its keys for the crit and off colours, and GetPhaseAt maps a sampled
 * colour to a phase through Attack.ColourAttackState.
 */
using UnityEngine;

[CreateAssetMenu (menuName="Attacks/Attack Animation")]
public class AttackAnimation : ScriptableObject
{
    public Sprite attackIcon;

    public AnimationClip attackClip;

    public Gradient offGroundFrames;
    public bool maintainAitPose;
    [Range(0,1)]
    public float airPose;

    public AnimationCurve atkRotStr;
    public AnimationCurve yAxisAdjust;

    public AnimationCurve zFwdCurve;

    public Gradient phases;
    [HideInInspector]
    public CustomGradient _phases;

    public Color off = Color.gray, on = Color.red, crit = Color.blue, chain = Color.green, chrg = new Color(1, 0.5f, 0, 1), maxChrage = Color.cyan, shoot = Color.magenta, secondary = Color.yellow, spwnProj = new Color(0.5f, 0, 0.5f, 1), finish = Color.white;

    //charge
    public Gradient chargePhases;
    public AnimationCurve chargeStrength;
    public AnimationCurve chrgRotStr;

    public AnimationClip chargeClip;
    public float chargeDuration;
    public AnimationClip holdClip;
    public float holdRot = 1;

    /// <summary>
    /// Speed that stretches the charge clip over chargeDuration: a 2 s clip over 1 s plays at 2;
    /// without a charge clip it is 1.
    /// </summary>
    public float chargeAnimPlaySpeed { get {
            if (!chargeClip) return 1;
            return chargeClip.length / chargeDuration;
        } }

    public string attkClipName { get { if (!attackClip) return ""; return attackClip.name; } }
    public string chrgClipName { get { if (!chargeClip) return ""; return chargeClip.name; } }
    public string holdClipName { get { if (!holdClip) return ""; return holdClip.name; } }

    public float duration { get { if (!attackClip) return 0; return attackClip.length; } }

    public float GetZFWD(float norm)
    {
        if (zFwdCurve == null) return 0;
        return zFwdCurve.Evaluate(norm);
    }

    /// <summary>
    /// The window runs from the key before the first crit-coloured key up to that key, scaled to
    /// seconds: keys at 0.4 and 0.6 on a 1.5 s clip give 0.3 s. A crit key first in the list starts
    /// from 0.
    /// </summary>
    public float GetCritWindowDuration()
    {
        for (int index = 0; index < phases.colorKeys.Length; index++)
        {
            if (phases.colorKeys[index].color == crit)
            {
                float endTime = phases.colorKeys[index].time;
                float startTime = index > 0 ? phases.colorKeys[index - 1].time : 0;
                return (endTime - startTime) * attackClip.length;
            }
        }

        return 0;
    }

    /// <summary>
    /// True when f is at or before the first off-coloured key; false when no key has the off
    /// colour.
    /// </summary>
    public bool IsInFirstInactivePhase(float f)
    {
        for (int index = 0; index < phases.colorKeys.Length; index++)
        {
            if (phases.colorKeys[index].color == off)
            {
                float endTime = phases.colorKeys[index].time;

                return f <= endTime;
            }
        }
        return false;
    }

    public Color GetColorAt(float f)
    {
        return phases.Evaluate(f);
    }

    /// <summary>
    /// Returns None when the sampled colour is not a key of the table.
    /// </summary>
    public AttackPhases GetPhaseAt(float f)
    {
        Color temp = GetColorAt(f);

        if (Attack.ColourAttackState.ContainsKey(temp))
        {
            return Attack.ColourAttackState[temp];
        }

        return AttackPhases.None;
    }    
}
