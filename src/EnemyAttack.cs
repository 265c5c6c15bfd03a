using Stem;
using System;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class EnemyAttack
{
    public delegate void PhaseChangeHandler(AttackPhases phase);

    public string displayName = "Attack Name Here";

    public int activePhase;

    public float playSpeed = 1;

    //Attack Cooldown
    public float coolDown;


    private float coolDownWindow;
    
    //Attack Parameters
    //Anything related to hitbox range / detection
    public Vector2 range = Vector2.one;
    
    //Used for buffered hitbox range, increases attack range, janky, but fine
    public int maxBuff = 1;
    public int minBuff = 1;
    
    //The angle in fron of the enemy it can detect hits from
    [Range(0, 360)]
    public int angle = 50;

    //Animation name to be played from animation in animaiton state layer
    public AttackAnimation atkAnim;
    /// <summary>
    /// Returns a placeholder text instead of throwing when no animation is assigned.
    /// </summary>
    public string AtkName { get { if (!atkAnim) { return "No animation for attack"; } else return atkAnim.attkClipName; } }

    //Effects should be tied to phases of the attack
    //If you want to have it to happen at the end, lock the effect to the last phase of attack
    public PhaseLockedEffect[] phaseEffects;
    /// <summary>
    /// Strictly greater, so an attack with zero cooldown is usable again only on a later frame
    /// time.
    /// </summary>
    public bool OffCooldown { get { return Time.time > coolDownWindow; } }

    private AttackPhases current;
    private AttackPhases last;

    public bool useEnterForStay;
    public HitInformation hitInfo;
    public Hitbox hitBox1;
    public Hitbox hitBox2;
    public GameObject projectile;
    public Transform spawnPoint;

    [SoundID]
    public ID attackSFX;

    public EnemyAttack()
    { 
    }

    public EnemyAttack(string n)
    {
        displayName = n;
    }

    //Used to reset phases before starting attack
    public void StartAttack()
    {
        // Both phases reset so the first real phase from the animation always counts as a change.
        current = AttackPhases.None;
        last = AttackPhases.None;
    }

    //Set attack cool down before releasing
    public void EndAttack()
    {
        coolDownWindow = Time.time + coolDown;
    }

    /// <summary>
    /// A None frame keeps the previous phase, so the handler fires once per phase change and never
    /// for gaps between phases.
    /// </summary>
    public void StepThroughAttack(float f, PhaseChangeHandler onPhaseChanged)
    { 
        // Throws if atkAnim is unset; callers must assign an animation.
        AttackPhases fromFrame = atkAnim.GetPhaseAt(f);

        if (fromFrame != AttackPhases.None)
        {
            current = fromFrame;
        }


        if (current != last)
        {
            onPhaseChanged(current);
        }

        last = current;
    }

    //Checks if in range using distance
    public bool WithinRange(Transform a, Transform b)
    {
        float dist = Vector3.Distance(a.position, b.position);
        return WithinRange(dist);
    }

    /// <summary>
    /// Inclusive on both ends; with range (1, 3), 3 is in range and 3.01 is not.
    /// </summary>
    public bool WithinRange(float distance)
    {
        //Clamp distance to within range
        float result = Mathf.Clamp(distance, range.x, range.y);
        //If the resulting value is same, then distance is within range
        return result == distance;
    }

    //Checks if in range with buffer
    public bool WithinBufferedRange(float distance)
    {
        //Clamp distance to within range plus deadzone
        float result = Mathf.Clamp(distance, range.x - minBuff, range.y + maxBuff);
        //If the resulting value is same, then distance is within range
        return result == distance;
    }


    public bool WithinAngle(Transform a, Transform b)
    {
        // Heights are dropped so vertical offset does not affect the cone check.
        Vector3 aPosFlattened = a.position;
        aPosFlattened.y = 0;

        Vector3 bPosFlattened = b.position;
        bPosFlattened.y = 0;

        Vector3 forwardFlattened = a.forward;
        forwardFlattened.y = 0;

        Vector3 dir = (bPosFlattened - aPosFlattened).normalized;
        // Half the angle on each side of forward; 50 allows up to just under 25 degrees either
        // way, and integer division rounds odd angles down.
        return Vector3.Angle(forwardFlattened, dir) < angle / 2;
    }

    //Goes through effects and performs them with the phase parameter
    public void PerformPhaseEffects(int phase)
    {
        foreach (var effect in phaseEffects)
        {
            // Fires only the effects locked to the given phase, so each fires once per attack.
            if (effect.phase == phase)
            {
                effect.onPhase.Invoke();
            }
        }
    }
}

//Made padding to activate effect on phases
[System.Serializable]
public class PhaseLockedEffect
{
    public int phase;
    public UnityEvent onPhase;
}
