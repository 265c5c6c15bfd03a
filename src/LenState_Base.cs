/*
 * Drives the player character as a Kinematic Character Controller state object: the motor calls
 * UpdateRotation, UpdateVelocity, PostGroundingUpdate and AfterCharacterUpdate each step, and
 * input callbacks write into the shared PlayerInfo statics that those callbacks later read. Each
 * input handler first checks the stateActions bitmask, so a state can switch actions off by
 * changing that one field. Jumping spans several calls in order: Jump sets a request,
 * ProcessJumpRequest consumes it within grace windows, and HandleJumpAfterUpdate expires stale
 * requests and re-arms consumption once ground is found. Forces queued through AddForce live in
 * static fields and are applied and cleared in the next UpdateVelocity, whichever state instance
 * is active then. MoveOnSurface, MoveInAir, AutoMove and ProcessJumpRequest are helpers that the
 * base UpdateVelocity does not call itself.
 */
using KinematicCharacterController;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.AI;

/// <summary>
/// Static fields here are shared by every state instance, so pending forces, throttle timers and
/// climb flags carry over when the player changes state.
/// </summary>
public class LenState_Base : ICharacterController
{

    /// <summary>
    /// Acceleration and lookSpeed are rates in exponential blends, not per-second amounts.
    /// JumpSpeed acts as a height in sqrt(2·g·h): with JumpSpeed 2 and gravity 30 the take-off
    /// speed is sqrt(120) ≈ 10.95.
    /// </summary>
    public float maxSpeed = 10, Acceleration = 15, lookSpeed = 10, gravity = 30, drag, JumpSpeed = 2, jumpCoolDown = .1f;

    public virtual States state { get; }

    /// <summary>
    /// Taking the absolute value means a negative gravity field still pulls down through
    /// GravityVector.
    /// </summary>
    public virtual float Gravity => Mathf.Abs(gravity);

    /// <summary>
    /// Bit flags tested with ActionAllowed; each input handler returns early when its flag is
    /// missing.
    /// </summary>
    public StateActions stateActions = StateActions.STANDARD_ACTIONS;
    public static bool modifier1 = false, modifier2 = false, modifier3 = false;

    /// <summary>
    /// Holds the last inventory callback so HandleState can pass it on every call, not just when
    /// the input fires.
    /// </summary>
    protected UnityEngine.InputSystem.InputAction.CallbackContext inventoryContext;
    /// <summary>
    /// Shared throttle for CheckForBuildingEnterAndExit: with 0.25 the building check runs at most
    /// four times a second, across all states.
    /// </summary>
    public static float buildingCheckRate = .25f;
    protected static float nextCheck = 0;

    public Vector3 GravityVector => Vector3.down * Gravity;

    /// <summary>
    /// Velocity queued by AddForce and consumed once by UpdateVelocity. addForce chooses adding
    /// versus replacing, and forceUnground chooses whether to lift the motor off the ground first.
    /// </summary>
    protected static Vector3 _internalVelocityAdd = Vector3.zero;
    protected static bool addForce = false, forceUnground = false;

    public float hungerDrain;
    public bool useSkills, useItems, changeFadeLevel;

    /// <summary>
    /// Set before the jump permission check, so ClimbWithJump sees jump presses even in states that
    /// forbid jumping.
    /// </summary>
    public static InputAction.CallbackContext jumpInut;

    #region AI

    /// <summary>
    /// Auto-walk ledge check settings: every 0.05 s, sample the nav mesh 0.5 units ahead of the
    /// player within a 0.25 radius. The leniency is added to the target's interaction distance.
    /// </summary>
    private static float autoWalkLienency = .25f;
    private static float autoWalkCheckRate = .05f, nextAutoWalkCheck = 0;
    private static NavMeshHit navHit;
    private static float checkRadius = .25f;
    private static Vector3 autoWalkCheckOffset = new Vector3(0, 0, .5f);

    #endregion

    #region Climbing

    /// <summary>
    /// Player forward must be within 30 degrees of the ladder's reversed forward for movement-based
    /// climbing.
    /// </summary>
    protected static float ladderFacingAngleLeniency = 30;
    protected static bool climbingLastFrame = false, simpleClimb = true;

    #endregion

    /// <summary>
    /// Virtual wrappers let a derived state change speed or turn rate without touching the
    /// serialized fields.
    /// </summary>
    protected virtual float MaxSpeed => maxSpeed;
    protected virtual float LookSpeed => lookSpeed;

    /// <summary>
    /// Hunger is reduced once per entry into the state, before the input map is checked.
    /// </summary>
    public virtual void Enter() {
        Player.Instance.hunger -= hungerDrain;
        SetInputActionMap();
    }

    /// <summary>
    /// Passes the stored inventory context each call, which is a default context until Inventory
    /// has received one.
    /// </summary>
    public virtual void HandleState() {
        InventoryUI.Instance.HandleInput(inventoryContext);
    }

    public virtual void Exit() {

    }

    #region Physics Engine

    /// <summary>
    /// Handles movement while the player is on stable ground
    /// </summary>
    public void MoveOnSurface(ref Vector3 currentVelocity, float deltaTime) {
        // Velocity is left untouched when not stably grounded; MoveInAir handles that case.
        if (PlayerInfo.motor.GroundingStatus.IsStableOnGround) {
            //project the current movement velocity onto the slope direction
            float moveVelocity = currentVelocity.magnitude;
            Vector3 effectiveGroundNormal = PlayerInfo.motor.GroundingStatus.GroundNormal;
            // On a ledge where snapping is prevented, moving away from the ground point (dot ≥ 0)
            // uses the outer normal, and moving toward it uses the inner normal.
            if (moveVelocity > 0f && PlayerInfo.motor.GroundingStatus.SnappingPrevented) {
                Vector3 groundPointToCharacter = PlayerInfo.motor.TransientPosition - PlayerInfo.motor.GroundingStatus.GroundPoint;
                if (Vector3.Dot(currentVelocity, groundPointToCharacter) >= 0f)
                    effectiveGroundNormal = PlayerInfo.motor.GroundingStatus.OuterGroundNormal;
                else
                    effectiveGroundNormal = PlayerInfo.motor.GroundingStatus.InnerGroundNormal;
            }

            // Bends the velocity onto the slope while keeping its speed, so moving from flat
            // ground onto an incline does not lose magnitude.
            currentVelocity = PlayerInfo.motor.GetDirectionTangentToSurface(currentVelocity, effectiveGroundNormal) * moveVelocity;

            // Calculate target velocity
            Vector3 cross = Vector3.Cross(PlayerInfo.moveDir, PlayerInfo.motor.CharacterUp);
            // The double cross product turns the flat input into a direction along the ground
            // plane, scaled by input strength. Full input with MaxSpeed 10 and multiplier 1
            // targets 10 units/s along the surface.
            Vector3 reorientedInput = Vector3.Cross(effectiveGroundNormal, cross).normalized * PlayerInfo.moveDir.magnitude * MaxSpeed * PlayerInfo.movementSpeedMultiplier;
            // The blend factor 1 − e^(−Acceleration·dt) does not depend on frame rate: with
            // Acceleration 15 and dt 0.02 it is about 0.26, so each step closes roughly a quarter
            // of the gap.
            currentVelocity = Vector3.Lerp(currentVelocity, reorientedInput, 1f - Mathf.Exp(-Acceleration * deltaTime));

            // reset fall distance checking
            PlayerInfo.fallStartHeight = 0;
            // Standing on stable ground clears any recorded fall start.
            PlayerInfo.fallLock = false;
        }
    }

    /// <summary>
    /// Handles movement when the player is not on solid ground 
    /// and also slows down vertical motion when no input is given by the player in negative directions while the player is moving up
    /// </summary>
    public void MoveInAir(ref Vector3 currentVelocity, float deltaTime, bool accumulateFallDamage = true) {
        // add movement force if player has given input
        Vector3 target = PlayerInfo.moveDir * Acceleration * deltaTime;

        // Air steering works only on the horizontal part, so gravity and jump speed are not capped
        // by MaxSpeed.
        Vector3 horizontalVelocity = Vector3.ProjectOnPlane(currentVelocity, PlayerInfo.motor.CharacterUp);
        if (PlayerInfo.moveDir != Vector3.zero) {                                               // this section deals with 
            // Clamping the sum caps horizontal speed under input. If already faster, the result
            // slows the player: horizontal 12, cap 10 and a 0.3 push gives a target of 10 − 12 =
            // −2.
            target = Vector3.ClampMagnitude(horizontalVelocity + target, MaxSpeed * PlayerInfo.movementSpeedMultiplier) - horizontalVelocity;//the players 'air strafing ability'
            Debug.DrawRay(Player.Instance.transform.position, currentVelocity + target, Color.red);
        } else {
            //prevents 'gliding' of sorts
            if (Vector3.Dot(horizontalVelocity, target) > 0) {
                target = Vector3.ProjectOnPlane(target, horizontalVelocity.normalized);
                Debug.DrawRay(Player.Instance.transform.position, currentVelocity + target, Color.magenta);
            }
        }

        // On ground that is not stable, any push that points along the resulting motion is
        // replaced by a fixed push of length 3 down the slope. On flat ground the cross product is
        // zero, so the target becomes zero.
        if (PlayerInfo.motor.GroundingStatus.FoundAnyGround) {
            Debug.DrawRay(PlayerInfo.player.transform.position, PlayerInfo.motor.GroundingStatus.GroundNormal * 2, Color.red);
            if (Vector3.Dot(currentVelocity + target, target) > 0) {                                //just some math to 
                Vector3 perp = PlayerInfo.motor.GroundingStatus.GroundNormal;
                target = (Vector3.Cross(Vector3.Cross(Vector3.up, perp), perp).normalized) * 3;   //prevent sliding along the slope
            }
        }

        currentVelocity += target; //movement input adjustment
        // Gravity is applied after steering, so the clamp above never limits the vertical part.
        currentVelocity += GravityVector * deltaTime; //gravity

        TrackFallDistance();

        // Drag divides rather than subtracts, so it cannot reverse direction. Drag 2 with dt 0.02
        // keeps about 96% of the velocity, and the default 0 changes nothing.
        currentVelocity *= 1f / (1f + (drag * deltaTime)); //noraml air movement

        // The stuck detection must run before handling, because HandleStuckPlayer reads the flag
        // it sets.
        CheckForStuckPlayer();

        HandleStuckPlayer();
    }

    public void TrackFallDistance() {
        // A stuck player is not treated as falling, so no fall distance builds up while wedged.
        if (PlayerInfo.playerIsStuck) {
            PlayerInfo.fallLock = false;
            return;
        }

        // The lock keeps the first height at which downward speed crossed the threshold, instead
        // of overwriting it every frame.
        if (PlayerInfo.motor.Velocity.y < PlayerInfo.fallThreshold && PlayerInfo.fallLock == false) {
            PlayerInfo.fallStartHeight = PlayerInfo.player.transform.position.y;
            PlayerInfo.fallLock = true;
        } else if (PlayerInfo.motor.Velocity.y >= 0 && PlayerInfo.playerState != States.Rolling) {
            PlayerInfo.fallStartHeight = 0;
            PlayerInfo.fallLock = false;
        }
    }

    /// <summary>
    /// The ledge check may clear autoWalking, but this call still moves the player one more step.
    /// </summary>
    public void AutoMove(Vector3 target, ref Vector3 currentVelocity, float deltaTime) {
        AutoWalkLedgeCheck();

        Vector3 dir = (target - PlayerInfo.player.transform.position).normalized;
        // The direction is normalized before y is zeroed, so a target above or below yields a flat
        // vector shorter than 1, which lowers the surface target speed.
        dir.y = 0;

        PlayerInfo.moveDir = dir;
        PlayerInfo.lookDir = dir;

        // Chooses surface or air movement from the motor's grounding status.
        if (PlayerInfo.motor.GroundingStatus.IsStableOnGround)
            MoveOnSurface(ref currentVelocity, deltaTime);
        else
            MoveInAir(ref currentVelocity, deltaTime);

        CheckForAutoWalkEnd();
    }

    private void CheckForAutoWalkEnd() {
        // Any player input cancels the walk without interacting.
        if (PlayerInfo.inputDir != Vector3.zero) {
            EndAutoWalk();
        } else {
            // Arriving within the target's end distance, or a jump request, completes the walk. It
            // attacks if one was queued and a weapon exists, and otherwise starts the interaction.
            if (Vector3.Distance(PlayerInfo.player.transform.position, InteractionManager.autoWalkTarget.transform.position) <= InteractionManager.autoWalkTarget.autoWalkEndDistance || PlayerInfo.jumpRequested) {
                if (PlayerInfo.attackAfterWalk && PlayerInfo.primaryWeapon)
                    PlayerInfo.primaryWeapon.UseItem(AttackType.Basic);
                else if (InteractionManager.autoWalkTarget != null)
                    InteractionManager.autoWalkTarget.BeginInteraction();

                EndAutoWalk();
            }
        }
    }

    /// <summary>
    /// Clears both the PlayerInfo and InteractionManager references so neither system keeps walking
    /// toward the old target.
    /// </summary>
    private void EndAutoWalk() {
        PlayerInfo.autoWalking = false;
        PlayerInfo.attackLogged = false;
        PlayerInfo.attackAfterWalk = false;
        PlayerInfo.autowalkTarget = null;
        InteractionManager.autoWalkTarget = null;
    }

    public static void AutoWalkLedgeCheck() {
        if (Time.time < nextAutoWalkCheck)
            return;

        // Throttled so the nav mesh sample runs at most once per autoWalkCheckRate.
        nextAutoWalkCheck = Time.time + autoWalkCheckRate;

        // TransformPoint puts the probe 0.5 units in front of the player in local space.
        bool foundPoint = NavMesh.SamplePosition(Player.Instance.transform.TransformPoint(autoWalkCheckOffset), out navHit, checkRadius, NavMesh.AllAreas);

        float dist = Vector3.Distance(PlayerInfo.player.transform.position, InteractionManager.autoWalkTarget.transform.position);

        // An interactDistance of 0 is treated as 1. For example, interactDistance 2 gives a limit
        // of 2.25.
        float distCheck = (InteractionManager.autoWalkTarget.interactDistance == 0 ? 1 : InteractionManager.autoWalkTarget.interactDistance) + autoWalkLienency;

        // Auto-walk stops only when there is no nav mesh ahead, the target is still out of range,
        // and the player is neither in water nor in a building. This clears only the PlayerInfo
        // fields.
        if (!foundPoint && dist > distCheck && !IgnoreNavMeshForAutowalk()) {
            PlayerInfo.autowalkTarget = null;
            PlayerInfo.autoWalking = false;
        }
    }

    private static bool IgnoreNavMeshForAutowalk() {
        return PlayerInfo.waterDepth != 0 || PlayerInfo.currentBuilding;
    }

    /// <summary>
    /// Dead, Hit and Rolling states skip stuck detection entirely.
    /// </summary>
    private void CheckForStuckPlayer() {
        if (PlayerInfo.playerState == States.Dead || PlayerInfo.playerState == States.Hit || PlayerInfo.playerState == States.Rolling)
            return;                                                                   // don't process checks for stuck  if state is dead
                                                                                      // or is in the no falling damage state

        if (ClimeableObject.activeLadder) {
            // While a ladder is active the timer is disarmed, so it restarts after the player
            // leaves the ladder.
            PlayerInfo.stuckCheckBegun = false;
            return;
        }

        // The value is true only while vertical speed is in [−1, 1], since Clamp returns the input
        // unchanged only inside that range.
        bool veritcalVelocityRegistering = (Mathf.Clamp(PlayerInfo.motor.Velocity.y, -1, 1) == PlayerInfo.motor.Velocity.y);

        // The timer starts on the first frame of small vertical speed. Leaving the range disarms
        // it so the next entry restarts it.
        if (!PlayerInfo.stuckCheckBegun & veritcalVelocityRegistering) {
            PlayerInfo.stuckCheckBegun = veritcalVelocityRegistering;
            PlayerInfo.stuckCheckStart = Time.time;
        } else if (!veritcalVelocityRegistering) {
            PlayerInfo.stuckCheckBegun = false;
        }

        // True once the small-speed window has lasted longer than stuckCheckTime since the timer
        // started.
        bool stuckTimed = (Time.time > PlayerInfo.stuckCheckStart + PlayerInfo.stuckCheckTime);

        // Latching: the flag becomes true when timed out with small vertical speed. The ladder
        // case returned earlier, so once set, this method does not clear it.
        PlayerInfo.playerIsStuck = !PlayerInfo.playerIsStuck ?
            stuckTimed
            && veritcalVelocityRegistering
            && !ClimeableObject.activeLadder
            : PlayerInfo.playerIsStuck && !ClimeableObject.activeLadder;

        // Snapshots of this frame's grounding and velocity are kept for later comparison.
        PlayerInfo.statusLastFrame = PlayerInfo.motor.GroundingStatus;
        PlayerInfo.velocityLastFrame = PlayerInfo.motor.Velocity;
    }

    private void HandleStuckPlayer() {
        if (!PlayerInfo.playerIsStuck)
            return;

        // Jumping from any ground and un-consuming the jump gives a stuck player a way out every
        // frame.
        PlayerInfo.AllowJumpingWhenSliding = true; // this is the only way to get the player out
        PlayerInfo.jumpConsumed = false;
        PlayerInfo.jumpedThisFrame = false;

        // After maxStuckTime since the timer started, the reposition coroutine starts once;
        // playerResetting blocks restarts.
        if (Time.time > PlayerInfo.stuckCheckStart + PlayerInfo.maxStuckTime && !PlayerInfo.playerResetting) {
            PlayerInfo.repositionRoutine = PlayerInfo.player.StartCoroutine(PlayerInfo.player.RepositionStuckPlayer());
            PlayerInfo.playerResetting = true;
        }
    }

    /// <summary>
    /// Process gravity and some extra movement when not on stable ground and player is not receiving movement input
    /// </summary>
    public virtual void ApplyGravityAndDrag(ref Vector3 currentVelocity, float deltaTime) {
        // if player is grounded then don't do gravity and drag
        if (PlayerInfo.motor.GroundingStatus.IsStableOnGround)
            return;

        // add gravity
        currentVelocity += GravityVector * deltaTime;

        // if players is not receiving movement input then apply unique horizontal-velocity-reduction over time
        if (PlayerInfo.moveDir == Vector3.zero) {
            // Only horizontal axes are damped, and only without input, so vertical fall speed
            // keeps full gravity.
            currentVelocity.x *= 1f / (1f + (drag * deltaTime));
            currentVelocity.z *= 1f / (1f + (drag * deltaTime));
        }
    }

    /// <summary>
    /// jumpedThisFrame is cleared every call, and the request age grows every call, whether or not
    /// a jump is pending.
    /// </summary>
    public void ProcessJumpRequest(ref Vector3 currentVelocity, float deltaTime) {
        PlayerInfo.jumpedThisFrame = false;
        PlayerInfo.timeSinceJumpRequested += deltaTime;
        if (PlayerInfo.jumpRequested) {
            // See if we actually are allowed to jump
            bool playerHasNotConsumedJumpThisCycle = PlayerInfo.jumpConsumed == false;
            // When sliding jumps are allowed, any ground counts. Otherwise the ground must be
            // stable.
            bool stableOnOrCanJumpWhenSliding = (PlayerInfo.AllowJumpingWhenSliding ? PlayerInfo.motor.GroundingStatus.FoundAnyGround : PlayerInfo.motor.GroundingStatus.IsStableOnGround);
            // Coyote time: a jump still counts shortly after the player was last able to jump.
            bool jumpWasResentlyAble = PlayerInfo.timeSinceLastAbleToJump <= PlayerInfo.JumpPostGroundingGraceTime;
            // If allowed, the code below replaces the current upward component with
            // sqrt(2·Gravity·JumpSpeed), so the jump height does not depend on earlier vertical
            // speed. ForceUnground(.1) stops the motor from snapping straight back down.
            if ((playerHasNotConsumedJumpThisCycle && (stableOnOrCanJumpWhenSliding || jumpWasResentlyAble)) && ActionAllowed(StateActions.Jump)) {
                // Calculate jump direction before ungrounding
                Vector3 jumpDirection = PlayerInfo.motor.CharacterUp;
                // Makes the character skip ground probing/snapping on its next update. 
                // If this line weren't here, the character would remain snapped to the ground when trying to jump, because the jump force is too small
                PlayerInfo.motor.ForceUnground(.1f);
                // Add to the return velocity and reset jump state
                currentVelocity += (jumpDirection * Mathf.Sqrt(JumpSpeed * 2f * Gravity) - Vector3.Project(currentVelocity, PlayerInfo.motor.CharacterUp));
                // The jump stays consumed until HandleJumpAfterUpdate sees valid ground on a frame
                // without a jump.
                PlayerInfo.jumpRequested = false;
                PlayerInfo.jumpConsumed = true;
                PlayerInfo.jumpedThisFrame = true;
            }
        }
    }

    /// <summary>
    /// Turns the animator's root-motion offset into velocity. Moving 0.1 units over dt 0.02 gives 5
    /// units/s.
    /// </summary>
    protected virtual void MoveViaAnimation(ref Vector3 currentVelocity, float deltaTime) {
        if (deltaTime > 0f) {
            // When grounded, the velocity is then bent along the ground so root motion cannot lift
            // the player off slopes.
            currentVelocity = (PlayerInfo.animatorPosDelta) / deltaTime;
            // PREVENT AIR-CLIMBING
            if (PlayerInfo.player.isGrounded) {
                // Make the current velocity always point towards the ground
                // Get perpendicular from ground normal to forward dir
                Vector3 tdir = PlayerInfo.motor.GetDirectionTangentToSurface(currentVelocity, PlayerInfo.groundNormal);
                // Rotate velocity to be perpendicular to normal
                currentVelocity = tdir * currentVelocity.magnitude;
            }
        } else {
            // A zero delta time would divide by zero, so velocity is zeroed instead.
            currentVelocity = Vector3.zero;
        }
    }

    protected virtual void RotateViaAnimation(ref Quaternion currentRotation, float deltaTime) {
        // The delta is multiplied on the left, so it rotates in world space. AfterCharacterUpdate
        // resets it to identity so it is applied once.
        currentRotation = PlayerInfo.animatorRotDelta * currentRotation;
    }

    /// <summary>
    /// Moves toward a point a fraction lerp between start and end. For example, 0.5 aims at the
    /// midpoint, and the motor computes the velocity to reach it in deltaTime.
    /// </summary>
    protected void MoveToTransientPosition(ref Vector3 currentVelocity, Vector3 start, Vector3 end, float lerp, float deltaTime) {
        Vector3 targetPos = Vector3.Lerp(start, end, lerp);
        currentVelocity = PlayerInfo.motor.GetVelocityForMovePosition(PlayerInfo.motor.TransientPosition, targetPos, deltaTime);
    }

    protected virtual void OnLanded() {
        // Landing restores the air roll.
        PlayerInfo.hasAirRoll = true;
    }
    #endregion

    #region Controls

    protected virtual void SnapToCursor(bool snap) {
        // Does nothing on gamepad or on the standard control map.
        if (PlayerInfo.usingGamepad || GameInputManager.currentActionMap == "Player_StandardControls")
            return;

        // With snap, the player faces the cursor. Otherwise it keeps lookDir while input is held,
        // or the current forward when idle. moveDir is set to the same direction.
        Vector3 dirToFace = snap ? Cursor_Manager.Instance.dir : PlayerInfo.inputDir != Vector3.zero ? PlayerInfo.lookDir : Player.Instance.transform.forward;
        PlayerInfo.moveDir = dirToFace;
        PlayerInfo.lookDir = dirToFace;

        //rotate player
        Quaternion facingTarget = Quaternion.LookRotation(dirToFace, PlayerInfo.player.motor.CharacterUp);
        // The true argument applies the rotation at once rather than blending through
        // UpdateRotation.
        PlayerInfo.player.motor.SetRotation(facingTarget, true);
    }

    /// <summary>
    /// Same choice as SnapToCursor without the cursor case, and moveDir is left unchanged.
    /// </summary>
    protected void SnapToInputDir() {

        Vector3 dirToFace = PlayerInfo.inputDir != Vector3.zero ? PlayerInfo.lookDir : Player.Instance.transform.forward;
        PlayerInfo.lookDir = dirToFace;

        //rotate player
        Quaternion facingTarget = Quaternion.LookRotation(dirToFace, PlayerInfo.player.motor.CharacterUp);
        PlayerInfo.player.motor.SetRotation(facingTarget, true);
    }

    protected void CheckForBuildingEnterAndExit() {
        if (Time.time < nextCheck)
            return;

        // Throttle shared across states through static nextCheck.
        nextCheck = Time.time + buildingCheckRate;

        // While airborne, building membership is not changed, so jumping does not exit a building.
        if (PlayerInfo.motor.GroundingStatus.IsStableOnGround) {
            Building groundedBuilding = Building.GetBuildingParent(PlayerInfo.motor.GroundingStatus.GroundCollider.transform);
            if (groundedBuilding != null) {
                // Standing in the current building needs no Enter or Exit calls.
                if (EnteredSameBuilding(groundedBuilding)) {
                    return;
                }
                // Switching buildings exits the old one before entering the new one, so Exit
                // always runs first.
                if (EnteredDifferentBuilding(groundedBuilding)) {
                    PlayerInfo.currentBuilding.Exit();
                    PlayerInfo.currentBuilding = null;
                }

                PlayerInfo.currentBuilding = groundedBuilding;
                groundedBuilding.Enter();
            } else if (PlayerInfo.currentBuilding) {
                PlayerInfo.currentBuilding.Exit();
                PlayerInfo.currentBuilding = null;
            }
        }
    }

    protected bool EnteredSameBuilding(Building b) {
        // With no current building both helpers return false, so a first entry is neither "same"
        // nor "different".
        if (!PlayerInfo.currentBuilding)
            return false;
        return PlayerInfo.currentBuilding == b;
    }

    protected bool EnteredDifferentBuilding(Building b) {
        if (!PlayerInfo.currentBuilding)
            return false;
        return PlayerInfo.currentBuilding != b;
    }

    protected virtual void OnLeaveStableGround() {
        // Records when the player left stable ground; landing does not reset it here.
        PlayerInfo.groundLeaveTime = Time.time;
    }

    public virtual void Attack(AttackType atkType, ActivationType activation = ActivationType.Primary) {
        // The activation type picks the weapon slot. An empty slot makes the method do nothing.
        Weapon weap = (activation == ActivationType.Primary) ? PlayerInfo.primaryWeapon : PlayerInfo.secondaryWeapon;

        if (weap && PlayerInfo.CanAttack(atkType, weap)) {
            // An attack is dropped while the cursor is using UI, even though the weapon could
            // attack.
            if (Cursor_Manager.interactingWithUI)
                return;

            PlayerInfo.activeWeapon = weap;
            weap.QueueAttack(atkType);
            // The weapon is marked active and queued before the state change, so the Attack state
            // finds it ready.
            PlayerInfo.player.ChangeState(States.Attack);
        }
    }

    public bool ActionAllowed(StateActions action) {
        // True if any bit of action is set, so a combined mask passes when just one of its flags
        // is allowed.
        return (stateActions & action) != 0;
    }

    public virtual void Move() {
        if (!ActionAllowed(StateActions.Move))
            return;

        // A frozen player still runs the direction logic, but with zero input, which clears
        // moveDir.
        DetermineMoveDirection(PlayerInfo.isFrozen ? Vector3.zero : PlayerInfo.inputDir);
    }

    public virtual void Look() {
        if (!ActionAllowed(StateActions.Look))
            return;

        FaceMoveDirection();
    }

    /// <summary>
    /// Scratch values overwritten on each DetermineMoveDirection call.
    /// </summary>
    private Vector3 moveInputVector, cameraPlanarDirection;
    private Quaternion cameraPlanarRotation;

    public void DetermineMoveDirection(Vector3 direction) {
        if (!ActionAllowed(StateActions.Move))
            return;

        moveInputVector = direction;
        // Camera forward flattened onto the character's plane, so camera pitch does not tilt
        // movement.
        cameraPlanarDirection = Vector3.ProjectOnPlane(Camera.main.transform.rotation * Vector3.forward, PlayerInfo.motor.CharacterUp).normalized;

        // When the camera looks straight along up, the flattened forward is zero, so camera up is
        // used instead.
        if (cameraPlanarDirection.sqrMagnitude == 0f)
            cameraPlanarDirection = Vector3.ProjectOnPlane(Camera.main.transform.rotation * Vector3.up, PlayerInfo.motor.CharacterUp).normalized;

        cameraPlanarRotation = Quaternion.LookRotation(cameraPlanarDirection, PlayerInfo.motor.CharacterUp);
        // Camera-relative mode rotates the input by the camera's heading; otherwise input is taken
        // as world-space.
        PlayerInfo.moveDir = (PlayerInfo.cameraRelativeMovement) ? cameraPlanarRotation * moveInputVector : moveInputVector;
    }

    public void FaceMoveDirection() {
        if (PlayerInfo.isFrozen)
            return;

        // With no movement the previous lookDir is kept, so the character holds its facing when
        // stopping.
        PlayerInfo.lookDir = PlayerInfo.moveDir != Vector3.zero ? PlayerInfo.moveDir : PlayerInfo.lookDir;
    }

    /// <summary>
    /// Uses the same camera flattening as DetermineMoveDirection, but writes lookDir from raw input
    /// and leaves moveDir alone.
    /// </summary>
    public void FaceInputDirection() {
        if (PlayerInfo.inputDir == Vector3.zero || PlayerInfo.isFrozen)
            return;

        // Calculate camera direction and rotation on the character plane
        Vector3 cameraPlanarDirection = Vector3.ProjectOnPlane(Camera.main.transform.rotation * Vector3.forward, PlayerInfo.motor.CharacterUp).normalized;

        if (cameraPlanarDirection.sqrMagnitude == 0f)
            cameraPlanarDirection = Vector3.ProjectOnPlane(Camera.main.transform.rotation * Vector3.up, PlayerInfo.motor.CharacterUp).normalized;

        Quaternion cameraPlanarRotation = Quaternion.LookRotation(cameraPlanarDirection, PlayerInfo.motor.CharacterUp);
        PlayerInfo.lookDir = PlayerInfo.cameraRelativeMovement ? cameraPlanarRotation * PlayerInfo.inputDir : PlayerInfo.inputDir;
    }

    public void LookAtPoint(Vector3 point) {
        // Flattened but not normalized; UpdateRotation normalizes the blended result. A point
        // directly above or below gives zero, which UpdateRotation ignores.
        Vector3 dir = point - Player.Instance.transform.position;
        dir.y = 0;

        PlayerInfo.lookDir = dir;
    }

    public void FaceCursor() {
        // Over UI, input is cleared instead of turning toward the cursor.
        if (Cursor_Manager.overUI || Cursor_Manager.interactingWithUI)
            PlayerInfo.inputDir = Vector3.zero;
        else
            PlayerInfo.lookDir = Cursor_Manager.Instance.dir;
        // Camera-relative movement is switched off even when the cursor is over UI.
        PlayerInfo.cameraRelativeMovement = false;
    }

    #region Input Processing

    /// <summary>
    /// The context is saved before the permission check so ladder climbing can read jump presses.
    /// </summary>
    public virtual void Jump(InputAction.CallbackContext i) {
        jumpInut = i;

        if (!ActionAllowed(StateActions.Jump))
            return;

        // Cooldown: a press at time 5 with jumpCoolDown 0.1 blocks new requests until after 5.1.
        // Resetting the request age starts the pre-grounding grace window.
        if (i.ReadValueAsButton() && Time.time > PlayerInfo.nextJump) {
            PlayerInfo.nextJump = Time.time + jumpCoolDown;
            PlayerInfo.timeSinceJumpRequested = 0;
            PlayerInfo.jumpRequested = true;
        }
    }

    public virtual void Roll(InputAction.CallbackContext i) {
        if (!ActionAllowed(StateActions.Roll))
            return;

        // Needs a pressed button and an expired roll cooldown.
        if (!i.ReadValueAsButton() || Time.time < PlayerInfo.nextRoll)
            return;

        PlayerInfo.player.ChangeState(States.Rolling);
    }

    public virtual void Primary(InputAction.CallbackContext i) {
        if (!ActionAllowed(StateActions.Primary))
            return;

        // Only the performed phase acts, so one click triggers once.
        if (!i.performed)
            return;

        // Any pending auto-walk is cancelled before a new target may be chosen.
        EndAutoWalk();

        if (InteractionManager.nextInteraction) {
            InteractionManager.nextInteraction.SetAutoWalkTarget();
        }

        // If an interaction set a walk target, the attack is logged and the weapon is not used
        // now.
        if (PlayerInfo.autowalkTarget) {
            PlayerInfo.attackLogged = true;
        }

        if (PlayerInfo.attackLogged && PlayerInfo.autowalkTarget)
            return;

        PlayerInfo.attackLogged = false;

        // Priority interactions and UI clicks take the input before the weapon.
        if (InteractionManager.InteractionIsPrority()) return;
        if (Cursor_Manager.interactingWithUI) return;

        if (PlayerInfo.primaryWeapon)
            PlayerInfo.primaryWeapon.UseItem(AttackType.Basic);
    }

    public virtual void Secondary(InputAction.CallbackContext i) {
        if (!ActionAllowed(StateActions.Secondary))
            return;

        // A shield that can block turns the press into Blocking. Otherwise a secondary item
        // attacks on the started phase.
        if (PlayerInfo.activeShield && PlayerInfo.activeShield.CanBlock()) {
            if (i.performed) {
                PlayerInfo.player.ChangeState(States.Blocking);
                return;
            }
        }
        else if (Player.Instance.secondaryItem && i.started)
            Attack(AttackType.Basic, ActivationType.Secondary);
    }

    public virtual void Skill(InputAction.CallbackContext i, int skill) {
        if (!ActionAllowed(StateActions.Abilities))
            return;

        // The skill number is cast straight to AttackType and attacks with the primary slot.
        Attack((AttackType)skill, ActivationType.Primary);
    }

    public virtual void SelectItem(InputAction.CallbackContext i, int item) {
        if (!ActionAllowed(StateActions.UseItems))
            return;

        // Only the performed phase selects the slot.
        if (i.performed)
            PlayerInfo.player.SelectItem(item, false);
    }

    public virtual void Scroll(InputAction.CallbackContext i) {
        if (!ActionAllowed(StateActions.SwapWeapons) || Cursor_Manager.overUI)
            return;

        float value = i.ReadValue<float>();

        // Only the sign of the scroll value is used: −0.5 gives −1, 120 gives 1, and 0 gives 0.
        int v = value < 0 ? -1 : value > 0 ? 1 : 0;

        Player.Instance.ScrollThroughHotBar(v);
    }

    public virtual void Interact(InputAction.CallbackContext i) {
        if (!ActionAllowed(StateActions.Interact))
            return;

        // The started phase triggers interaction, and only when an interaction has priority.
        if (i.started && InteractionManager.InteractionIsPrority())
            InteractionManager.HandleInteractionRequest();
    }

    public virtual void Inventory(InputAction.CallbackContext i) {
        if (!ActionAllowed(StateActions.Inventory))
            return;

        // The input is forwarded at once and stored so HandleState keeps passing it.
        InventoryUI.Instance.HandleInput(i);
        inventoryContext = i;
    }

    public virtual void Pause(InputAction.CallbackContext i) {
        if (!ActionAllowed(StateActions.Pause))
            return;

        // Without a pause menu instance the input is ignored.
        if (!PauseMenu.Instance)
            return;

        if (i.performed) {
            PauseMenu.Instance.OnPause();
        }
    }

    public virtual void OnEdit(InputAction.CallbackContext i) {
        // Requires permission, an existing player and the started phase.
        if (!ActionAllowed(StateActions.Edit) || !Player.Instance || !i.started)
            return;

        Player.Instance.ChangeState(States.Edit);
    }

    public virtual void Back(InputAction.CallbackContext i) {
        // Not gated by stateActions; it acts only while the pause menu is visible.
        if (PauseMenu.Instance && PauseMenu.Instance.IsVisible) {
            PauseMenu.Instance.OnEscape(i);
        }
    }

    public virtual void ClimbLadder(ref Vector3 currentVelocity) {
        // Without permission or an active ladder, climbing is switched off.
        if (!ActionAllowed(StateActions.Climb) || !ClimeableObject.activeLadder) {
            PlayerInfo.climbing = false;
            return;
        }

        // Under simple climbing a jump press wins, and movement toward the ladder is checked only
        // if no jump was pressed.
        if (simpleClimb) {
            PlayerInfo.climbing = false;
            ClimbWithJump();

            if (PlayerInfo.climbing)
                return;

            ClimbWithMovement();
        }

        // Stores this frame's climbing result for the next frame.
        climbingLastFrame = PlayerInfo.climbing;

        
    }

    protected void ClimbWithJump() {
        // True while the last stored jump callback is in its performed phase and a ladder is
        // active.
        PlayerInfo.climbing = ClimeableObject.activeLadder && jumpInut.performed;
    }

    protected void ClimbWithMovement() {
        // No input means no climbing, even when facing the ladder.
        if (PlayerInfo.inputDir == Vector3.zero) {
            PlayerInfo.climbing = false;
            return;
        }

        PlayerInfo.climbing = FacingLadder();
    }

    private bool FacingLadder() {

        if (!ClimeableObject.activeLadder)
            return false;

        // The ladder's reversed forward is compared with the player's forward: an angle of 20
        // degrees climbs, and 45 does not.
        Vector3 ladderforward = ClimeableObject.activeLadder.transform.forward * -1;

        return Vector3.Angle(Player.Instance.transform.forward, ladderforward) < ladderFacingAngleLeniency;
    }
    #endregion
    #endregion

    public void SetInputs() {
        // Computes moveDir from input, then lets Move and Look apply their permission checks and
        // set lookDir.
        DetermineMoveDirection(PlayerInfo.isFrozen ? Vector3.zero : PlayerInfo.inputDir);
        Move();
        Look();
        Vector3 pos = Player.Instance.transform.position + Vector3.up;
        Debug.DrawRay(pos, PlayerInfo.lookDir * 2, Color.magenta);
        Debug.DrawRay(pos, PlayerInfo.moveDir, Color.green);
    }

    public void SetRotation(Vector3 inputMoveDir) {
        // Copies raw input into lookDir with no camera rotation, unlike FaceInputDirection.
        PlayerInfo.lookDir = PlayerInfo.inputDir;
    }

    #region Character Controller Stuff

    /// <summary>
    /// (Called before the character begins its movement update)
    /// </summary>
    public virtual void BeforeCharacterUpdate(float deltaTime) {

    }

    /// <summary>
    /// Exponential slerp toward lookDir: with lookSpeed 10 and dt 0.02 about 18% of the angle
    /// closes per step. A zero lookDir or a LookSpeed of 0 or less leaves rotation unchanged.
    /// </summary>
    public virtual void UpdateRotation(ref Quaternion currentRotation, float deltaTime) {
        //look in the direction that the player is going
        if (PlayerInfo.lookDir != Vector3.zero && LookSpeed > 0) {
            // Smoothly interpolate from current to target look direction
            Vector3 smoothedLookInputDirection = Vector3.Slerp(PlayerInfo.motor.CharacterForward, PlayerInfo.lookDir, 1 - Mathf.Exp(-LookSpeed * deltaTime)).normalized;
            // Set the current rotation (which will be used by the KinematicCharacterMotor)
            currentRotation = Quaternion.LookRotation(smoothedLookInputDirection, PlayerInfo.motor.CharacterUp);
        }
    }

    public virtual void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime) {
        // Positive when the player moved down since the last AfterCharacterUpdate stored
        // fallLastFrame.
        PlayerInfo.fallDelta = PlayerInfo.fallLastFrame - Player.Instance.transform.position.y;

        #region additional external forces

        // A queued force is applied once, either added to or replacing velocity. A zero-length
        // queue is skipped and its flags stay set.
        if (_internalVelocityAdd.sqrMagnitude > 0f) {
            if (forceUnground)
                PlayerInfo.motor.ForceUnground(0.2f);

            if (addForce) {
                currentVelocity = currentVelocity + _internalVelocityAdd;
            } else {
                currentVelocity = _internalVelocityAdd;
            }

            _internalVelocityAdd = Vector3.zero;
            forceUnground = false;
            addForce = false;
        }
        // Climbing runs after external forces, so a climb overrides them.
        ClimbLadder(ref currentVelocity);

        if (PlayerInfo.climbing) {
            // Climbing replaces all velocity with a straight-up climb speed and ungrounds so the
            // motor does not snap back.
            currentVelocity = Vector3.up * PlayerInfo.climbSpeed;
            PlayerInfo.motor.ForceUnground(0.2f);
        }
        #endregion

        // A one-shot kill, checked last so it overrides forces and climbing for this step.
        if (PlayerInfo.killVelocity) {
            PlayerInfo.killVelocity = false;
            currentVelocity = Vector3.zero;
        }
    }

    /// <summary>
    /// (Called after the KinematicCharacterMotor has finished its grounding detection)
    /// This is the ideal place to put checks that sould modify the player's state depending on the config
    /// </summary>
    public virtual void PostGroundingUpdate(float deltaTime) {
        // Compares this and last grounding status so each landing or take-off edge fires once.
        if (PlayerInfo.motor.GroundingStatus.IsStableOnGround && !PlayerInfo.motor.LastGroundingStatus.IsStableOnGround)
            OnLanded();
        else if (!PlayerInfo.motor.GroundingStatus.IsStableOnGround && PlayerInfo.motor.LastGroundingStatus.IsStableOnGround)
            OnLeaveStableGround();

        // Building membership is updated after grounding, since it reads the ground collider.
        CheckForBuildingEnterAndExit();

        if (PlayerInfo.currentBuilding)
            PlayerInfo.currentBuilding.HandlePlayerOnFloors();
    }

    /// <summary>
    /// (Called at the end of the Updates above)
    /// </summary>
    public virtual void AfterCharacterUpdate(float deltaTime) {
        // Root-motion deltas are cleared so they are not applied again next step.
        if (PlayerInfo.animatorPosDelta != Vector3.zero)
            PlayerInfo.animatorPosDelta = Vector3.zero;

        if (PlayerInfo.animatorRotDelta != Quaternion.identity)
            PlayerInfo.animatorRotDelta = Quaternion.identity;

        // Jump bookkeeping uses the final grounding status of this update.
        HandleJumpAfterUpdate(deltaTime);

        // Stores height for the next UpdateVelocity's fallDelta.
        PlayerInfo.fallLastFrame = Player.Instance.transform.position.y;
    }

    /// <summary>
    /// This is called after the character has finished its movement update and has found all colliders it is overlapping, 
    /// that are valid depending on the settings set on the Motor
    /// </summary>
    public virtual bool IsColliderValidForCollisions(Collider coll) {
        // Every collider is accepted.
        return true;
    }

    /// <summary>
    /// (Called when the character detects being on a new, valid, stable ground for the first time)
    /// </summary>
    public virtual void OnGroundHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport) {

    }

    /// <summary>
    /// (Called when the character detects a hit that is determined not to be on stable ground)
    /// </summary>
    public virtual void OnMovementHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport) {
    }

    public virtual void ProcessHitStabilityReport(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, Vector3 atCharacterPosition,
        Quaternion atCharacterRotation, ref HitStabilityReport hitStabilityReport) {
    }

    /// <summary>
    /// (Called when the character detects discrete collisions (collisions that don't result from the character's movement, but from other sources moving against it))
    /// </summary>
    public virtual void OnDiscreteCollisionDetected(Collider hitCollider) {

    }

    /// <summary>
    /// With add, forces accumulate with any pending one. Without it, the new force replaces the
    /// queue and later replaces current velocity. The flags take the values from the latest call.
    /// </summary>
    public void AddForce(Vector3 force, bool add = true, bool unGround = true) {
        _internalVelocityAdd = add ? _internalVelocityAdd + force : force;
        forceUnground = unGround;
        addForce = add;
    }
    #endregion
    protected void HandleJumpAfterUpdate(float deltaTime) {
        // A buffered jump expires once it is older than the pre-grounding grace time.
        if (PlayerInfo.jumpRequested && PlayerInfo.timeSinceJumpRequested > PlayerInfo.JumpPreGroundingGraceTime) {
            PlayerInfo.jumpRequested = false;
        }

        // Uses the same ground rule as ProcessJumpRequest, so both agree on when jumping is
        // possible.
        bool playerCanJump = PlayerInfo.AllowJumpingWhenSliding ? PlayerInfo.motor.GroundingStatus.FoundAnyGround : PlayerInfo.motor.GroundingStatus.IsStableOnGround;

        if (playerCanJump) {
            // If we're on a ground surface, reset jumping values
            if (!PlayerInfo.jumpedThisFrame) {
                PlayerInfo.jumpConsumed = false;
            }
            // Resetting here starts the coyote window from the last grounded step.
            PlayerInfo.timeSinceLastAbleToJump = 0f;
        } else {
            // Keep track of time since we were last able to jump (for grace period)
            PlayerInfo.timeSinceLastAbleToJump += deltaTime;
        }
    }

    public virtual void SetInputActionMap() {
        Player player = Player.Instance;
        // The switch happens only when forced or when the current map differs from the one for the
        // player's scheme, so re-entering a state does not reset an active map.
        if (PauseMenu.forceSetActionMap || player.playerInput.currentActionMap.name != player.inputActionMaps[player.schemeIndex]) {
            GameInputManager.currentActionMap = player.inputActionMaps[player.schemeIndex];
            player.playerInput.SwitchCurrentActionMap(GameInputManager.currentActionMap);
        }
    }
}
