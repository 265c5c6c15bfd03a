/*
 * Fall trigger that respawns the player. When the player enters, it clears the stuck-reset state,
 * starts listening for state changes and runs FallRespawnSequence. That sequence locks saving,
 * optionally fades the screen, moves the player to respawnPos or the last stable ground, applies
 * fallDamage and fades back in. If the player dies partway through, OnPlayerStateChange stops the
 * routine and does the cleanup the routine would have done at its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Stem;

public class KillY : MonoBehaviour
{
    public int fallDamage = 25;




    public Transform respawnPos;

    public bool useFadeSequence;
    public float fadeTime;
    public Color fadeColor = Color.white;
    [SoundID]
    public ID fadeStartSFX;
    [SoundID]
    public ID fadeEndSFX;


    public AnimationClip fadeEndLenAnimation;

    private Coroutine respawnRoutine;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // A running stuck reposition is stopped, with the input it turned off given back.
            if (PlayerInfo.playerResetting && PlayerInfo.repositionRoutine != null)
            {
                PlayerInfo.player.StopCoroutine(PlayerInfo.repositionRoutine);
                PlayerInfo.player.playerInput.ActivateInput();
            }
            PlayerInfo.ResetStuckVariables();
            
            EventHandler.StateChange += OnPlayerStateChange;
            respawnRoutine = StartCoroutine(FallRespawnSequence());
        }
    }

    private IEnumerator FallRespawnSequence()
    {
        // Saving is blocked during the sequence; a death that stops the routine unlocks it.
        SaveManager.saveLock = true;

        SoundManager.Play(fadeStartSFX);
        PlayerInfo.killVelocity = true;

        if (useFadeSequence)
        {
          
            ScreenEffects.FadeCamera(true, fadeTime, fadeColor);
            yield return new WaitForSeconds(fadeTime);
        }

        ScreenEffects.EnableSmoothFollow(false);

        // Without a fade the player waits a fixed two seconds before being moved; with a fade the
        // wait is fadeTime instead.
        if(!useFadeSequence)
        {
            yield return new WaitForSeconds(2f);
        }
        Vector3 posToMoveTo = respawnPos ? respawnPos.position : PlayerInfo.lastStableGroundPosition;

        // Without a respawnPos the player keeps its current facing.
        Quaternion rotToSet = respawnPos ? respawnPos.rotation : Player.Instance.transform.rotation;


        PlayerInfo.motor.SetPositionAndRotation(posToMoveTo, rotToSet, true);
        ScreenEffects.EnableSmoothFollow(true);

        PlayerInfo.player.health.TakeFallDamage(fallDamage);

        PlayerInfo.waterDepth = 0;


        if (useFadeSequence)
        {
            ScreenEffects.FadeCamera(false, fadeTime, fadeColor);
            // The optional clip plays through the Animating state while the screen fades back in.
            if (fadeEndLenAnimation)
            {
                PlayerInfo.animatingStateClip = fadeEndLenAnimation;
                PlayerInfo.player.ChangeState(States.Animating);
            }

            yield return new WaitForSeconds(fadeTime);
        }


        SoundManager.Play(fadeEndSFX);

        SaveManager.saveLock = false;
        EventHandler.StateChange -= OnPlayerStateChange;
    }


    void OnPlayerStateChange(States from, States to)
    {
        // Only a switch into Dead matters here; any other state change leaves the respawn routine
        // running.
        if (to == States.Dead)
        {
            if (respawnRoutine != null)
                StopCoroutine(respawnRoutine);
            SaveManager.saveLock = false;
            EventHandler.StateChange -= OnPlayerStateChange;

        }
    }
}
