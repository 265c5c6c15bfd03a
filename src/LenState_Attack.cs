/*
 * Runs the player's attack state: Enter draws both weapons and launches an attack, HandleState
 * drives the active weapon each frame, chaining queued attacks and returning to Grounded once the
 * attack's normalized time reaches 1. Movement comes from the attack's forward-movement curve plus
 * animation deltas, and rotation turns toward a nearby lock-on target or cursor hit. Jump and item
 * input can cancel the attack only while the weapon is in its Inactive, Crit or Queue phase. All
 * weapon and attack data is read through PlayerInfo statics shared with the other states.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController;
using TMPro;
using System;
using UnityEngine.InputSystem;

[Serializable]
public class LenState_Attack : LenState_Base, ICharacterController
{
    public int lockOnDist = 2;
    public bool lockOnAutoTarget = true;
    public LayerMask lockOnMask;
    public override States state { get { return States.Attack; } }
    int basicComboStep;
    public bool airFrameReadout;
    public bool awaitingAirSlam;
    bool moveCancel;
    Vector3 moveDir = Vector3.zero;
    Vector3 lastAnimDeltaPos = Vector3.zero;

    /// <summary>
    /// Both read PlayerInfo live, so after Exit clears the active weapon these return null.
    /// </summary>
    protected static Weapon weapon { get { return PlayerInfo.activeWeapon; } }
    protected static Attack attack { get { return PlayerInfo.currentAttack; } }

    protected override float LookSpeed
    {
        get
        {
            // With no current attack the turn rate is zero, so the character holds its facing;
            // otherwise the weapon's rotation factor scales the base speed.
            if (attack != null) { return weapon.GetRotation() * lookSpeed; }
            else { return 0; }
        }
    }
    public bool snapOnEachAttack;

    public override void Enter()
    {
        base.Enter();
        PlayerInfo.player.DrawWeapons(DrawHolsterType.Both);
        LaunchAttack();
    }
    public override void Exit()
    {
        PlayerInfo.activeWeapon.EndAllAttacks(true);
        PlayerInfo.activeWeapon = null;

        // On non-mouse schemes, camera-relative movement is restored and direction recomputed from
        // current input so the next state moves correctly at once.
        if (!GameInputManager.usingMouseScheme)
        {
            PlayerInfo.cameraRelativeMovement = true;
            DetermineMoveDirection(PlayerInfo.inputDir);
        }
    }

    protected void LaunchAttack()
    {
        Player.Instance.hunger -= hungerDrain;
        // The cost is read after UseNextAttack, so it is charged for whatever
        // PlayerInfo.currentAttack holds at that point.
        PlayerInfo.activeWeapon.UseNextAttack();
        moveDir = PlayerInfo.moveDir;
        Player_ResourceManager.Instance.Purchase(attack.atkCost);
    }

    private bool CanCancelAttack()
    {
        // Non-short-circuit OR checks all three phases; any one allows a cancel.
        return weapon.IsInPhase(AttackPhases.Inactive, false) | weapon.IsInPhase(AttackPhases.Crit, false) | weapon.IsInPhase(AttackPhases.Queue, false);
    }

    public override void HandleState()
    {
        airFrameReadout = InAirFrame();

        awaitingAirSlam = weapon.maintainingAirSlamPose;
        // The stored primary context is re-sent each frame so a held button keeps reaching the
        // weapon between input callbacks.
        weapon.HandleAttackInput(primaryAtkInput, AttackType.Basic);
        if (weapon.queuedAttackReady) { LaunchAttack(); return; }

        // Only an exact value of 1 ends the attack and returns to Grounded.
        if (weapon.normalTime == 1)
        { weapon.EndAllAttacks(false); PlayerInfo.player.ChangeState(States.Grounded); return; }
        weapon.Use();
    }

    bool InAirFrame()
    {
        return false;
    }

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        // Adds forward movement from the attack's Z curve; for example a value of 3 with a 0.02 s
        // frame gives 0.06 units.
        PlayerInfo.animatorPosDelta += attack == null ? Vector3.zero : PlayerInfo.player.transform.forward * attack.GetZMovement(weapon.normalTime) * Time.deltaTime;
        // While the air-slam pose holds, gravity applies and the per-frame delta is kept as a
        // velocity, which is added back afterwards on air-slam-capable weapons.
        if (weapon.maintainingAirSlamPose) { ApplyGravityAndDrag(ref currentVelocity, deltaTime); lastAnimDeltaPos = PlayerInfo.animatorPosDelta / deltaTime; }
        else
        {
            if (weapon.airSlamCapable) { currentVelocity += lastAnimDeltaPos; }
            MoveViaAnimation(ref currentVelocity, deltaTime);
        }
        base.UpdateVelocity(ref currentVelocity, deltaTime);
    }

    public override void UpdateRotation(ref Quaternion currentRotation, float deltaTime)
    {
        Vector3 currentDir = PlayerInfo.inputDir;
        RaycastHit hit = Cursor_Manager.RaycastFromCursor(lockOnMask, false);
        // An explicit lock-on target wins over whatever the cursor ray hits on lockOnMask.
        Transform lockOnTarget = PlayerInfo.lockOnTarget ? PlayerInfo.lockOnTarget : hit.collider ? hit.collider.transform : null;
        float lookSpeed = LookSpeed;

        if (lockOnTarget && GameInputManager.activeControlScheme != "Gamepad")
        {
            Vector3 lookingAt = lockOnTarget.position - PlayerInfo.player.transform.position;
            // Targets within lockOnDist set a flattened look direction and force a fast turn rate
            // of 12.
            if (lookingAt.magnitude <= lockOnDist)
            {
                lookingAt.y = 0;
                lookingAt.Normalize();
                PlayerInfo.lookDir = lookingAt;
                lookSpeed = 12;
            }
        }

        // Frame-rate independent smoothing: at rate 12 and 0.016 s, 1 - exp(-0.192) is about 0.175
        // of the way per step.
        Vector3 smoothedLookInputDirection = Vector3.Slerp(PlayerInfo.motor.CharacterForward, PlayerInfo.lookDir, 1 - Mathf.Exp(-lookSpeed * deltaTime)).normalized;
        currentRotation = Quaternion.LookRotation(smoothedLookInputDirection, PlayerInfo.motor.CharacterUp);
    }




    public override void Look() //DO NOT STOP CORRECT ATTACK DIRECTION
    {
        if (!ActionAllowed(StateActions.Look))
        { return; } //return if look is disallowed
        if (GameInputManager.usingMouseScheme || Settings.attackSnap)
        { if (GameInputManager.activeControlScheme != "Gamepad") { FaceCursor(); return; } }
        FaceInputDirection();
    }

    InputAction.CallbackContext primaryAtkInput;
    public override void Primary(InputAction.CallbackContext i)
    {
        if (!ActionAllowed(StateActions.Primary) || Cursor_Manager.interactingWithUI) { return; }
        // Kept so HandleState can replay it every frame.
        primaryAtkInput = i;
        weapon.HandleAttackInput(primaryAtkInput, AttackType.Basic);
    }
    public override void Skill(InputAction.CallbackContext i, int skill)
    {
        if (!ActionAllowed(StateActions.Abilities)) return;
        weapon.HandleAttackInput(i, (AttackType)skill);
    }
    public override void Jump(InputAction.CallbackContext i)
    {
        // Jump is taken only on press start and inside a cancel window, then the state hands over
        // to Grounded.
        if (i.started && CanCancelAttack()) { base.Jump(i); PlayerInfo.player.ChangeState(States.Grounded); }
    }
    public override void Roll(InputAction.CallbackContext i)
    {
        if (!ActionAllowed(StateActions.Roll)) return;
        // Rolling is blocked until the roll cooldown time has passed.
        if (Time.time < PlayerInfo.nextRoll) return;
        if (i.started) { PlayerInfo.player.ChangeState(States.Rolling); }
    }

    public override void SelectItem(InputAction.CallbackContext i, int item)
    {
        if (!ActionAllowed(StateActions.UseItems)) return;
        if (!i.performed) { return; }
        if (Player.Instance.UsingFoodInSlot(item)) { return; }
        // The state switches to Grounded before the base item selection runs.
        if (CanCancelAttack()) { PlayerInfo.player.ChangeState(States.Grounded); base.SelectItem(i, item); }
    }

    void MoveStartCancel()
    {
        if (moveDir == Vector3.zero && PlayerInfo.moveDir != Vector3.zero) { PlayerInfo.player.ChangeState(States.Grounded); }
        moveDir = PlayerInfo.moveDir;
    }
}
