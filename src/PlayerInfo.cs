using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using KinematicCharacterController;
using Flow.StatusEffects;

/// <summary>
/// Player Class With All Player Information
/// </summary>
[System.Serializable]
public static class PlayerInfo
{
    #region Character / Player
    /// <summary>
    /// Reference to the Players KinematicCharacterMotor
    /// </summary>
    public static KinematicCharacterMotor motor
    {
        get
        {
            if (!player) return null;
            return player.motor;
        }
    }
    /// <summary>
    /// Reference to the Player Class
    /// </summary>
    public static Player player
    {
        get
        {
            return Singleton<Player>.Instance;
        }
    }
    public static Building currentBuilding;

    /// <summary>
    /// Position of the Player
    /// </summary>
    public static Vector3 position
    {
        get
        {
            if (!player) return Vector3.zero;
            else return player.transform.position;
        }
    }

    public static bool cameraRelativeMovement = false;
    public static bool attackLogged = false;
    public static bool autoWalking = false;
    /// <summary>
    /// The target the player is walking towards
    /// </summary>
    public static Transform autowalkTarget;
    public static bool attackAfterWalk = false;

    /// <summary>
    /// The range for the players attack desired distance when walking towards them
    /// </summary>
    public static Vector2 autowalkRange = new Vector2(1f, 3f);
    /// <summary>
    /// The angle of the ground that the player is currently on
    /// </summary>
    public static float groundAngle = 0f;
    #region Wall Detection

    public static OverlapResult[] overlaps;
    #endregion
    #endregion
    #region Animation / Appearance
    /// <summary>
    /// Reference of the Players reference to the Animator Component
    /// </summary>
    public static Animator playerAnim
    {
        get
        {
            if (!player) return null;
            return player.animator;
        }
    }
    /// <summary>
    /// Overlay animation layer on the player
    /// </summary>
    public static int OverrideLayer
    {
        get
        {
            // When there is no animator, this falls back to index 4. With an animator but no
            // "Override" layer, GetLayerIndex returns -1.
            if (playerAnim)
                return playerAnim.GetLayerIndex("Override");
            else return 4;
        }
    }
    #endregion
    #region Input
    public static bool inventoryOpenState = false;
    public static bool usingGamepad
    {
        get
        {
            if (!player) return false;
            // The comparison is against the literal scheme name "Gamepad", so the scheme in the
            // input actions asset must use exactly that name.
            return player.playerInput.currentControlScheme == "Gamepad";
        }
    }
    private static float _movementSpeedMultiplier = 1f;

    public static float movementSpeedMultiplier
    {
        get
        {
            return _movementSpeedMultiplier;
        }
    }

    private static List<MovementSpeedEffect> movementSpeedEffects = new List<MovementSpeedEffect>();
    #endregion
    #region State Machine
    /// <summary>
    /// Last State of the state machine
    /// </summary>
    public static States lastPlayerState;

    /// <summary>
    /// Current State of the state machine, redundancy copy
    /// </summary>
    public static States playerState { get { return player.currentState.state; } }
    #endregion
    #region Movement

    /// <summary>
    /// In Input Direction relative to players camera
    /// </summary>
    public static Vector3 inputDir = Vector3.zero;
    /// <summary>
    /// In Final Move Direction of player relative to the angle of the ground player is on
    /// </summary>
    public static Vector3 moveDir = Vector3.zero;
    /// <summary>
    /// Direction the player is currently facing when the player has locked camera on an enemy
    /// </summary>
    public static Vector3 lookDir = Vector3.zero;

    // Force or Force-Like systems that can be set from other scripts without direct character controller manipulation
    /// <summary>
    /// Allows the addition of velocity to the player system without editing Character Controller
    /// </summary>
    public static Vector3 internalVelocityAdd = Vector3.zero;

    /// <summary>
    /// Last Grounded Position of Champ
    /// </summary>
    public static Vector3 lastStableGroundPosition;

    /// <summary>
    /// Time we are next allowed to jump
    /// </summary>
    public static float nextJump = 0f;
    /// <summary>
    /// Trigger to force stop movement on next physics tick
    /// </summary>
    public static bool killVelocity = false;

    /// <summary>
    /// Point fall started
    /// </summary>
    public static float fallStart = 0f;

    /// <summary>
    /// Last fall position of player
    /// </summary>
    public static float fallLastFrame = 0f;

    /// <summary>
    /// Difference between now and last frame position
    /// </summary>
    public static float fallDelta = 0f;

    /// <summary>
    /// Time we started checking if the player is stuck
    /// </summary>
    public static float stuckCheckStart = 0f;

    /// <summary>
    /// Is the velocity still close enough to zero to beging checking if the player is truly stuck
    /// </summary>
    public static bool stuckCheckBegun = false;

    public static Vector3 velocityLastFrame = Vector3.zero;

    public static CharacterGroundingReport statusLastFrame;

    /// <summary>
    /// Are we currently considered stuck - do we require resetting?
    /// </summary>
    public static bool playerIsStuck = false;
    public static int stuckCheckTime = 2;
    public static int maxStuckTime = 3;
    /// <summary>
    /// Is the player currently resetting?
    /// </summary>
    public static bool playerResetting = false;
    /// <summary>
    /// The running stuck-player reposition, so a fall respawn can stop it.
    /// </summary>
    public static Coroutine repositionRoutine;

    /// <summary>
    /// Is the animation currently playing a root movement section
    /// </summary>
    public static bool animMove = false;
    /// <summary>
    /// Root POS Delta from Animations
    /// </summary>
    public static Vector3 animatorPosDelta = Vector3.zero;
    /// <summary>
    /// Root ROT Delta from Animations
    /// </summary>
    public static Quaternion animatorRotDelta = Quaternion.identity;
    #region Height Checking Float Handlers
    /// <summary>
    /// Current Depth Of Water
    /// </summary>
    public static float waterDepth = 0f;
    /// <summary>
    /// Depth at which player can swim
    /// </summary>
    public static float swimDepth = 1.25f;
    /// <summary>
    /// Is the player locked to falling?
    /// </summary>
    public static bool fallLock = false;
    /// <summary>
    /// Last position when the player is grounded
    /// </summary>
    public static float fallThreshold = 0f;
    /// <summary>
    /// Minimum distance that needs to be crossed to trigger falling in dist
    /// </summary>
    public static int minFall = 5;
    /// <summary>
    /// Last Position Where Player was grounded (avoids hill hopping)
    /// </summary>
    public static float fallStartHeight;
    /// <summary>
    /// Velocity From falling
    /// </summary>
    public static float fallVelocity = 0f;
    /// <summary>
    /// Displacement felt by player from jumping / landing
    /// </summary>
    public static float impactLerp = 0f;

    public static bool AllowJumpingWhenSliding = false;
    public static bool jumpRequested = false;
    public static bool jumpConsumed = false;
    public static bool jumpedThisFrame = false;
    public static float timeSinceJumpRequested = Mathf.Infinity;
    public static float timeSinceLastAbleToJump = 0f;
    public static float JumpPostGroundingGraceTime = 0.150f;
    public static float JumpPreGroundingGraceTime = 0.125f;

    public static float rollStart = 0f;
    public static float rollEnd = 0f;
    public static float nextRoll = 0f;
    public static bool hasAirRoll = true;
    public static float airRollRequest = 0;
    public static float justInTimeRoll = 0.2f;
    public static float preLandRoll = 0.125f;
    public static float groundLeaveTime = 0f;
    public static float airRollRequestFreeze = 0.25f;
    public static bool inIFrames = false;
    #endregion
    #region Climbing/LAdders
    public static ClimbingState climbState = ClimbingState.Anchoring;
    public static LadderEnterExit ladderEnterExit = LadderEnterExit.Bottom;
    public static bool climbing = false;
    public static int climbSpeed = 8;
    #endregion
    #endregion
    #region Items / Weapons / Combat

    /// <summary>
    /// Last Queued or Active Attack Type
    /// </summary>
    public static AttackType currentAttackType = AttackType.None;
    private static float _baseAttackSpeedMultiplier = 1f;
    /// <summary>
    /// Current Active Attack Weapon
    /// </summary>
    public static Weapon activeWeapon;
    public static Weapon primaryWeapon;
    public static Weapon secondaryWeapon;
    public static Transform lockOnTarget;
    public static Attack currentAttack
    {
        get
        {
            if (!activeWeapon) return null;
            return activeWeapon.currentAttack;
        }
    }
    private static float _attackSpeedMultiplier = 1f;
    public static float attackSpeedMultiplier => _attackSpeedMultiplier;
    private static List<AttackSpeedEffect> attackSpeedEffects = new List<AttackSpeedEffect>();

    private static float _damageMultiplier = 1f;
    public static float damageMultiplier => _damageMultiplier;
    private static List<DamageEffect> damageEffects = new List<DamageEffect>();

    /// <summary>
    /// Time player can be hit again
    /// </summary>
    public static float nextMinorHit = 0f;
    /// <summary>
    /// length i-frames last after being struct normally
    /// </summary>
    public static float minorHitInvincibility = 0.5f;
    /// <summary>
    /// Last HitInformation Ref
    /// </summary>
    public static HitInformation currentHit;

    /// <summary>
    /// Uses a strict comparison, so a hit at exactly nextMinorHit is still ignored.
    /// </summary>
    public static bool minorHitReady => Time.time > nextMinorHit;

    public static bool parryFrames = false;
    public static float parryExitTime = 0f;
    public static float blockStart = 0f;

    /// <summary>
    /// Clip Currently Playing thats affecting movement
    /// </summary>
    public static AnimationClip animatingStateClip;
    public static bool weaponsDrawn = false;

    /// <summary>
    /// Last active shield reference
    /// </summary>
    public static Shield activeShield => player ? player.shield : null;

    public static bool eatInput = false;
    public static bool invulnerable = false;
    private static bool _isFrozen = false;
    public static bool isFrozen => _isFrozen;
    private static List<FreezeEffect> freezeEffects = new List<FreezeEffect>();
    private static float _criticalHitMultiplier = 1f;
    private static List<CriticalHitMultiplierEffect> criticalHitMultiplierEffects = new List<CriticalHitMultiplierEffect>();

    public static float criticalHitMultiplier => _criticalHitMultiplier;

    public static bool CanAttack(AttackType t, Weapon w)
    {
        if (w == null) return false;

        return w.HasAttack(t);

    }
    #endregion

    /// <summary>
    /// Gives 0 on dry ground and reaches 1 at swimDepth or deeper. At 0.625 m of water with
    /// swimDepth 1.25 the value is 0.5.
    /// </summary>
    public static float depthAsLerp { get { return Mathf.InverseLerp(0, swimDepth, waterDepth); } }

    /// <summary>
    /// Depth difference between start fall position and current fall position
    /// </summary>
    public static float fallDistance
    {
        get
        {
            if (!fallLock) return 0;
            // Only meaningful while fallLock is set. The result is positive once the player is
            // below the height where the fall started.
            return fallStartHeight - player.transform.position.y;
        }
    }
    public static bool grounded { get { return motor.GroundingStatus.IsStableOnGround; } }
    /// <summary>
    /// Sliding means touching ground that is not stable, such as a slope that is too steep.
    /// </summary>
    public static bool sliding { get { return !grounded && motor.GroundingStatus.FoundAnyGround; } }
    public static Vector3 groundNormal { get { return motor.GroundingStatus.GroundNormal; } }

    public static FadeState globalFadeState;
    /// <summary>
    /// Goes from 0 at rollStart to 1 at rollEnd and is clamped outside that range. If the two times
    /// are equal, InverseLerp returns 0.
    /// </summary>
    public static float rollLerp { get { return Mathf.InverseLerp(rollStart, rollEnd, Time.time); } }

    #region Player Extended Data

    /// <summary>
    /// The level of the backpack
    /// </summary>
    public static int backPackLvl
    {
        get => player.backPackLvl;
        set => player.backPackLvl = value;
    }
    #endregion

    #region Player External Statuses
    /// <summary>
    /// (experimental)
    /// </summary>
    public static bool canRequestAirRoll { get { return Time.time > airRollRequest + airRollRequestFreeze; } }
    /// <summary>
    /// Just times the in-time roll input for the player for better feel, etc.
    /// </summary>
    public static bool airRollActive { get { return Time.time < airRollRequest + preLandRoll; } }
    #endregion

    public static BackpackProfile backPack
    {
        get { if (!player) return null; return player.backPack; }
    }
    #region Static Init (for player info to always be instantiated)
    /// <summary>
    /// The static constructor subscribes once per domain load, the first time any member of this
    /// class is touched. Loads that happen before that are missed.
    /// </summary>
    static PlayerInfo()
    {
        SceneManager.sceneLoaded += OnLevelLoaded;
    }
    /// <summary>
    /// This restores flags and multipliers to neutral and drops every tracked effect. Movement and
    /// jump timing state is left as it is.
    /// </summary>
    internal static void Reset()
    {
        weaponsDrawn = false;
        eatInput = false;
        invulnerable = false;
        _movementSpeedMultiplier = 1f;
        movementSpeedEffects.Clear();
        _attackSpeedMultiplier = 1f;
        attackSpeedEffects.Clear();
        _damageMultiplier = 1f;
        damageEffects.Clear();
        _isFrozen = false;
        freezeEffects.Clear();
        _criticalHitMultiplier = 1f;
        criticalHitMultiplierEffects.Clear();
    }
    #endregion

    #region Event - On Level Load
    /// <summary>
    /// This runs on every scene load, but it only resets state when the save system accepts the
    /// active scene index. Otherwise the stuck flags and invulnerability carry over.
    /// </summary>
    static void OnLevelLoaded(UnityEngine.SceneManagement.Scene s, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        if (!SaveManager.SceneIsValid(SaveManager.activeSceneIndex, false))
            return;
        invulnerable = false;
        ResetStuckVariables();
        ScreenEffects.EnableSmoothFollow(true);

    }

    public static void ResetStuckVariables()
    {
        AllowJumpingWhenSliding = false;
        playerResetting = false;
        playerIsStuck = false;
        stuckCheckBegun = false;
    }
    #endregion 

    private static void CalculateMovementSpeedMultiplier()
    {
        int totalModifier = 0;

        foreach (var effect in movementSpeedEffects)
        {
            totalModifier += effect.Modifier;
        }

        // Modifiers are whole percentages summed together, so +20 and -50 give 1 + (-30 * 0.01) =
        // 0.7. Freezing overrides every effect and forces 0, and a sum at or below -100 gives zero
        // or negative speed.
        _movementSpeedMultiplier = _isFrozen ? 0f : 1f + totalModifier * 0.01f;
    }

    internal static void AddMovementSpeedEffect(MovementSpeedEffect effect)
    {
        // Adding the same effect instance twice is ignored, so its modifier is never counted
        // twice. Remove only recalculates when something was actually removed.
        if (!movementSpeedEffects.Contains(effect))
        {
            movementSpeedEffects.Add(effect);
            CalculateMovementSpeedMultiplier();
        }
    }

    internal static void RemoveMovementSpeedEffect(MovementSpeedEffect effect)
    {
        if (movementSpeedEffects.Remove(effect))
        {
            CalculateMovementSpeedMultiplier();
        }
    }

    internal static void SetAttackSpeedMultiplier(float modifier, bool useEffects = true)
    {
        _baseAttackSpeedMultiplier = modifier;
        // With useEffects false, the multiplier is set to the raw base and active effects are
        // ignored until the next add or remove recalculates it from the stored base.
        if (useEffects)
            CalculateAttackSpeedMultiplier();
        else
            _attackSpeedMultiplier = modifier;
    }

    private static void CalculateAttackSpeedMultiplier()
    {
        // The base multiplier is turned back into a whole percentage so it can be summed with the
        // effect modifiers. A base of 1.25 adds 25, and with a +10 effect the result is 1.35. The
        // cast truncates, so 1.257 counts as 25.
        int totalModifier = (int)((_baseAttackSpeedMultiplier - 1f) * 100);

        foreach (var effect in attackSpeedEffects)
        {
            totalModifier += effect.Modifier;
        }

        _attackSpeedMultiplier = 1f + totalModifier * 0.01f;
    }

    internal static void AddAttackSpeedEffect(AttackSpeedEffect effect)
    {
        if (!attackSpeedEffects.Contains(effect))
        {
            attackSpeedEffects.Add(effect);
            CalculateAttackSpeedMultiplier();
        }
    }

    internal static void RemoveAttackSpeedEffect(AttackSpeedEffect effect)
    {
        if (attackSpeedEffects.Remove(effect))
        {
            CalculateAttackSpeedMultiplier();
        }
    }

    private static void CalculateDamageMultiplier()
    {
        int totalModifier = 0;

        foreach (var effect in damageEffects)
        {
            totalModifier += effect.Modifier;
        }

        // Damage is summed as whole percentages in the same way, so a -100 total gives a
        // multiplier of 0.
        _damageMultiplier = 1f + totalModifier * 0.01f;
    }

    internal static void AddDamageEffect(DamageEffect effect)
    {
        if (!damageEffects.Contains(effect))
        {
            damageEffects.Add(effect);
            CalculateDamageMultiplier();
        }
    }

    internal static void RemoveDamageEffect(DamageEffect effect)
    {
        if (damageEffects.Remove(effect))
        {
            CalculateDamageMultiplier();
        }
    }

    private static void CalculateIsFrozen()
    {
        _isFrozen = freezeEffects.Count > 0; // Player is considered frozen if there are any freeze effects active
        // The speed multiplier has to be recomputed here, because only that calculation applies
        // the frozen override. Without it, speed would stay at its old value after the first
        // freeze or the last unfreeze.
        CalculateMovementSpeedMultiplier(); // Reapply movement speed effects to ensure frozen state overrides other effects
    }

    internal static void AddFreezeEffect(FreezeEffect effect)
    {
        if (!freezeEffects.Contains(effect))
        {
            freezeEffects.Add(effect);
            CalculateIsFrozen();
        }
    }

    internal static void RemoveFreezeEffect(FreezeEffect effect)
    {
        if (freezeEffects.Remove(effect))
        {
            CalculateIsFrozen();
        }
    }

    private static void CalculateCriticalHitMultiplier()
    {
        int totalModifier = 0;

        foreach (var effect in criticalHitMultiplierEffects)
        {
            totalModifier += effect.Modifier;
        }

        _criticalHitMultiplier = 1f + totalModifier * 0.01f;
    }

    internal static void AddCriticalHitMultiplierEffect(CriticalHitMultiplierEffect effect)
    {
        if (!criticalHitMultiplierEffects.Contains(effect))
        {
            criticalHitMultiplierEffects.Add(effect);
            CalculateCriticalHitMultiplier();
        }
    }

    internal static void RemoveCriticalHitMultiplierEffect(CriticalHitMultiplierEffect effect)
    {
        if (criticalHitMultiplierEffects.Remove(effect))
        {
            CalculateCriticalHitMultiplier();
        }
    }
}
