/*
 * Handles player death: entering picks a random death animation index from 0 to 4, counts the
 * death as a stat, stops every coroutine on the GameManager, passes the player to the
 * dropped-backpack logic and schedules a reload after reloadDelay seconds. Once that time passes,
 * the active save's scene is reloaded. Cave scenes use cave spawn and pose flags; other scenes use
 * the death logic mask. While dead, the body keeps falling until it lands, and then its motor is
 * switched off.
 */
using KinematicCharacterController;
using System;
using UnityEngine;

[Serializable]
public class LenState_Death : LenState_Base
{
    #region Variables
    public float reloadDelay = 5;
    private float reloadTime;
    private bool reloading;
    private bool stopVelocity;
    public override States state => States.Dead;
    #endregion

    #region State Functions

    public override void Enter()
    {
        base.Enter();

        //Play animation/particles
        int deathAnim = UnityEngine.Random.Range(0, 5);

        Player player = Singleton<Player>.Instance;
        player.animator.SetBool("Dead", true);
        player.animator.SetInteger("DeathAnim", deathAnim);

        reloadTime = Time.time + reloadDelay;
        reloading = false;
        stopVelocity = false;

        EventHandler.OnAddStat("Deaths", 1, null);

        GameManager.Instance.StopAllCoroutines();

        DroppedBackpackManager.OnPlayerDied(player);
    }

    public override void HandleState()
    {
        // The reloading flag makes sure LoadScene is requested only once, even though this check
        // runs every tick until the scene changes.
        if (!reloading && Time.time > reloadTime)
        {
            SaveLoadMask mask = SaveManager.activeSceneName.Contains("Cave") ? SaveLoadMask.SpawnInCaveLogic | SaveLoadMask.CavePose : SaveLoadMask.DeathLogic;
            GameManager.Instance.LoadScene(SaveManager.activeSave.scene, mask);
            reloading = true;
        }
    }

    public override void Exit()
    {
        PlayerInfo.motor.enabled = true;

        Player player = Singleton<Player>.Instance;
        player.animator.SetBool("Dead", false);

        if (BossUI.instance)
        {
            BossUI.instance.DisableBossUI();
        }
    }

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        base.HandleState();
        // Velocity is zeroed only on the first update, which drops the momentum the player had at
        // death but still lets gravity build up afterwards.
        if (!stopVelocity) { currentVelocity = Vector3.zero; stopVelocity = true; };

        if (!PlayerInfo.grounded) { MoveInAir(ref currentVelocity, deltaTime, true); return; }

        // The motor is disabled once the body lands; Exit re-enables it so the next state can move
        // the character.
        PlayerInfo.motor.enabled = false;
    }

    #endregion
}
