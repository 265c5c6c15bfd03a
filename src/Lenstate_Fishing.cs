/*
 * A player state for fishing. Enter draws the weapons, switches input to the Fishing_Mode map,
 * launches the rod's basic attack, subscribes to FishingController game-state changes and records
 * a cursor point to face. Each frame it keeps using the weapon until the controller reaches an end
 * state, and it mirrors GameState into the animator. When the minigame succeeds, fails or is
 * cancelled, it goes to Grounded at once on a fast cancel. Otherwise it plays the catch animation,
 * waits for the line to retract and then goes to Grounded. Exit removes the handlers and stops the
 * Player's coroutines.
 */
using UnityEngine;
using System.Collections;
using KinematicCharacterController;
using Minigame.Fishing;
using Minigame;
using System.Linq;
using TMPro;
using UnityEngine.InputSystem;

[System.Serializable]
public class Lenstate_Fishing : LenState_Attack, ICharacterController
{
    public override States state { get { return States.Fishing; } }
    /// <summary>
    /// Guards against starting the catch sequence twice.
    /// </summary>
    bool catchAnimTriggered = false;
    float endTime = 0;
    public AnimationClip catchAnimation;
    /// <summary>
    /// Static, so the rod's Unequip can set it. It is reset on every Enter.
    /// </summary>
    public static bool fastCancel = false;

    /// <summary>
    /// The point under the cursor when the state was entered; Look keeps the player facing it.
    /// </summary>
    private Vector3 clickLocation;

    public override void Enter()
    {
        PlayerInfo.player.DrawWeapons(DrawHolsterType.Both);
        catchAnimTriggered = false;
        fastCancel = false;
        SetInputActionMap();
        PlayerInfo.primaryWeapon.SetNextAttack(AttackType.Basic);
        LaunchAttack();
        FishingController.GameStateChange += UpdateLine;
        FishingController.GameStateChange += OnGameStateChange;
        SearchForFishZoneToLookTo();
    }

    public override void Look()
    {
        if (!ActionAllowed(StateActions.Look))
            return;

        LookAtPoint(clickLocation);
    }

    public override void Roll(InputAction.CallbackContext i)
    {
        base.Roll(i);
        // Rolling always ends fishing by the fast path.
        Cancel(true);
    }

    void SearchForFishZoneToLookTo()
    {
        RaycastHit hit = Cursor_Manager.RaycastFromCursor(268435472, false);
        clickLocation = hit.point;
    }

    public override void HandleState()
    {
        if (!FishingController.InEndState)
        {
            // The weapon is used every frame until the controller reports an end state.
            weapon.Use();
        }


        // The enum's integer value drives the animator's MinigameState parameter.
        Player.Instance.animator.SetInteger("MinigameState", (int)FishingController.GameState);

        InventoryUI.Instance.HandleInput(inventoryContext);
    }

    public override void Exit()
    {
        base.Exit();

        FishingController.GameStateChange -= UpdateLine;
        FishingController.GameStateChange -= OnGameStateChange;
        // Resets animator layer 4. Stopping the Player's coroutines also ends a pending catch
        // sequence, because that sequence runs on the Player.
        Player.Instance.animator.Play("Empty State", 4);
        Player.Instance.StopAllCoroutines();
    }

    public void Reel()
    {
        // Every attempt is logged, but the reel animation only plays while the game is Active.
        FishingController.LogReelAttempt();

        if (FishingController.GameState == MinigameState.Active)
        {
            Player.Instance.animator.SetTrigger("Reel In");            
        }
    }

    public void Cancel(bool doFastCancel)
    {
        fastCancel = doFastCancel;
        FishingController.Cancel();
    }

    private void UpdateLine(MinigameState state)
    {
        if (state == MinigameState.Active)
        {
            FishingRod.ActiveRod.line.Bite();
        }
    }

    IEnumerator PlayAndWaitForCatchAnimation()
    {
        if (catchAnimTriggered)
            yield break;

        catchAnimTriggered = true;
        // Exit is allowed only after the clip's full length has passed since the trigger.
        endTime = Time.time + catchAnimation.length;
        Player.Instance.animator.SetTrigger("Catch");

        PlayerInfo.playerAnim.SetTrigger("CancelAttack");        
        // The line starts reeling 0.75 s into the catch animation.
        yield return new WaitForSeconds(0.75f);

        FishingRod.ActiveRod.line.Reel();

        // Waits for both the clip's length and the line to retract (reeling in or back at rest) or
        // hide before the state is left.
        yield return new WaitUntil(() =>Time.time > endTime && (FishingRod.ActiveRod.line.state is FishingLineBehaviour.LineState.Reeling or FishingLineBehaviour.LineState.Ready || !FishingRod.ActiveRod.line.gameObject.activeSelf));
        Player.Instance.ChangeState(States.Grounded);
        catchAnimTriggered = false;
    }

    private void FastCancel()
    {
        Player.Instance.ChangeState(States.Grounded);
    }

    void OnGameStateChange(MinigameState state)
    {
        switch(state)
        {
            case MinigameState.EndSuccess:
            case MinigameState.EndFail:
            case MinigameState.Cancel:

                // Instead of ending, play catch animation if there is a fish
                if (fastCancel)
                {
                    FastCancel();
                    break;
                }

                // Started on the Player, because Exit's StopAllCoroutines on the Player is what
                // stops it.
                Player.Instance.StartCoroutine(PlayAndWaitForCatchAnimation());
                break;
        }
    }


    public override void SetInputActionMap()
    {
        Player player = Singleton<Player>.Instance;

        var actionMap = player.inputActionMaps[player.schemeIndex];

        // Copies the Keyboard&Mouse Roll binding from the current scheme's map onto the Roll
        // action of Fishing_Mode. At each level only the first match is used, and then the loop
        // breaks.
        foreach (InputAction a in GameInputManager.playerInput.actions.FindActionMap(actionMap, false).actions)
        {
            // Switch to more specific Controller Bindings
            if (a.name == "Roll")
            {
                foreach (InputBinding b in a.bindings)
                {
                    if (b.groups.Contains("Keyboard&Mouse"))
                    {
                        foreach (InputAction fishingAction in GameInputManager.playerInput.actions.FindActionMap("Fishing_Mode", false).actions)
                        {
                            if (fishingAction.name == "Roll")
                            {
                                foreach (InputBinding fb in fishingAction.bindings)
                                {
                                    if (fb.groups.Contains("Keyboard&Mouse"))
                                    {
                                        // Overrides the binding in the Keyboard&Mouse group with
                                        // the path the player's normal Roll resolves to.
                                        fishingAction.ApplyBindingOverride(b.effectivePath, "Keyboard&Mouse");
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                        break;
                    }
                }
                break;
            }
        }
        // The switch happens even when no Roll binding was copied.
        GameInputManager.currentActionMap = "Fishing_Mode";
        player.playerInput.SwitchCurrentActionMap(GameInputManager.currentActionMap);
    }
}
