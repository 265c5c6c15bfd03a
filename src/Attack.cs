/*
 * Serializable per-attack settings wrapped around an AttackAnimation asset: many getters pass
 * through to its clips, curves and gradients, while this class keeps the cooldown timing.
 * StartCooldown stamps start and end times that normalizedCoolDown and OffCoolDown read against
 * Time.time. The static ColourAttackState table turns gradient colours into AttackPhases for
 * AttackAnimation.GetPhaseAt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Stem;

[System.Serializable]
public class Attack
{
    public AttackAnimation attkAnim;
    public float coolDown;
    public HitInformation hitInfo;

    public bool canCharge = false;
    public bool aimWithCharge = false;
    public bool holdCharge = false;

    /// <summary>
    /// Start is -1 and end is 0 until StartCooldown runs, so OffCoolDown is true once Time.time
    /// passes 0 and normalizedCoolDown reads 1.
    /// </summary>
    private float _coolDownStart = -1, _coolDownEnd;

    public float playSpeed = 1;

    public ProjectileSpawnLocation projectileSpawnLocation;
    public Projectile projectilePrefab;
    [SoundID]
    public ID swoosh;
    

    public float coolDownStart
    {
        get { return _coolDownStart; }
        private set { _coolDownStart = value; }
    }

    public float coolDownEnd
    {
        get { return _coolDownEnd; }
        private set { _coolDownEnd = value; }
    }

    public float chrgeAnimSpeed { get { return attkAnim.chargeAnimPlaySpeed; } }
    public string chrgAnimName { get { return attkAnim.chrgClipName; } }
    public string holdAnimName { get { return attkAnim.holdClipName; } }
    public Cost[] atkCost;

    /// <summary>
    /// Lookup needs an exact Color match, so a colour that is not one of these keys, such as one
    /// blended between two gradient keys, finds no entry. AttackAnimation's phase colours default
    /// to these values; its orange chrg default maps to Tertiary here.
    /// </summary>
    public static Dictionary<Color, AttackPhases> ColourAttackState = new Dictionary<Color, AttackPhases>()
    {
        { Color.grey, AttackPhases.Inactive },
        { Color.red, AttackPhases.Active },
        { Color.blue, AttackPhases.Crit },
        { Color.green, AttackPhases.Queue },
        { Color.yellow, AttackPhases.Secondary },
        { new Color(1, 0.5f, 0, 1), AttackPhases.Tertiary },
        { Color.cyan, AttackPhases.MaxCharge },
        { Color.magenta, AttackPhases.Shoot },
        { new Color(0.5f, 0, 0.5f, 1), AttackPhases.SpawnProjectile },
        { Color.white, AttackPhases.End}
    };

    #region INTERFACE

    public float chrgDuration { get {
            if (!attkAnim.chargeClip) return 0;
            return attkAnim.chargeDuration;
        } }

    public Color GetChargePhase(float normalizedValue)
    {
        return attkAnim.chargePhases.Evaluate(normalizedValue);
    }

    public float GetChargeRotation(float norm) { return attkAnim.chrgRotStr.Evaluate(norm); }
    public float GetHoldRotation() { return attkAnim.holdRot; }

    /// <summary>
    /// Example: StartCooldown at 10 s with coolDown 2 gives an end of 12; at 11 s this reads 0.5,
    /// and it stays clamped to 0..1 outside that span.
    /// </summary>
    public float normalizedCoolDown { get { return Mathf.InverseLerp(coolDownStart, coolDownEnd, Time.time); } }

    public string animName
    {
        get
        {
            return attkAnim.attkClipName;
        }
    }

    /// <summary>
    /// A 1.2 s clip at playSpeed 2 lasts 0.6 s; with no animation asset the duration is 0.
    /// </summary>
    public float atkDuration
    {
        get
        {
            if (!attkAnim) return 0;
            return attkAnim.duration / playSpeed;
        }
    }

    public bool OffCoolDown { get { return Time.time > coolDownEnd; } }

    public Color GetCurrentPhase(float normalizedValue)
    {
        return attkAnim.phases.Evaluate(normalizedValue);
    }

    public float GetAttackRotation(float norm) { return attkAnim.atkRotStr.Evaluate(norm); }

    public void StartCooldown()
    {
        coolDownStart = Time.time;
        coolDownEnd = coolDownStart + coolDown;
    }

    #endregion

    public float GetZMovement(float norm)
    {
        return attkAnim.GetZFWD(norm);
    }

    /// <summary>
    /// A charged attack starts part way into the clip, up to the first phase key's time, in
    /// proportion to chargeLevel, which Mathf.Lerp clamps to 0..1. Example: first key at 0.3 and
    /// chargeLevel 0.5 give 0.15.
    /// </summary>
    public float GetNormalizedStartTime(bool isChargeAttack, float chargeLevel = 0)
    {
        if(!isChargeAttack)
        {
            return 0;
        }

        float chrgFirstPhase = attkAnim.phases.colorKeys[0].time;

        return Mathf.Lerp(0, chrgFirstPhase, chargeLevel);
    }

    public static void PrintColourAttackState()
    {
        foreach (KeyValuePair<Color, AttackPhases> keyValue in ColourAttackState)
        {
            Debug.LogFormat("Key:{0} = {1}", keyValue.Key.ToString(), keyValue.Value.ToString());
        }
    }
}
