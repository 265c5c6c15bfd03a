/*
 * Teleports the player between linked portals. Entering a portal that has an exitPortal runs a
 * timed sequence: the player becomes invulnerable, OnEnter fires here, the sequence waits
 * startDelay, moves the player to the exit's landing, then fires the exit's OnExit. The static
 * portalsInScene list, kept in enable order, also numbers the portals, so an EventHandler.WarpTo
 * call moves the player straight to the portal with that index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class WarpPortal : MonoBehaviour
{
    /// <summary>
    /// The index follows enable order, so disabling a portal shifts the number of every later one.
    /// </summary>
    public static List<WarpPortal> portalsInScene = new List<WarpPortal>();
    public float startDelay = 0.5f;
    public Transform landing;
    public WarpPortal exitPortal;
    public UnityEvent OnEnter;
    public UnityEvent OnExit;


    void OnEnable()
    {
        portalsInScene.Add(this);
        // Subscribed in OnEnable and removed in OnDisable, so each re-enable subscribes again.
        EventHandler.WarpTo += OnWarpTo;
    }

    void OnDisable()
    {
        portalsInScene.Remove(this);
        EventHandler.WarpTo -= OnWarpTo;

    }

    void OnWarpTo(int warpNum)
    {
        if (warpNum != portalsInScene.IndexOf(this)) { return; }
        OnEnter.Invoke();
        // Taken before the move, the offset is the jump from the old position to the landing, and
        // it is passed to ScreenEffects.SnapToTarget.
        Vector3 oldOffset = this.landing.position - Singleton<Player>.Instance.transform.position;
        PlayerInfo.motor.SetPositionAndRotation(this.landing.position, this.landing.rotation, true);
        ScreenEffects.SnapToTarget(Singleton<Player>.Instance.transform, oldOffset);
        OnExit.Invoke();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && exitPortal)
        {
            WarpPlayer();
        }
    }

    public void WarpPlayer()
    {
        // Stopping first means that re-entering during the delay restarts the sequence instead of
        // running two at once.
        StopAllCoroutines();
        StartCoroutine(PlayerWarpSequence());
    }

    IEnumerator PlayerWarpSequence()
    {
        PlayerInfo.invulnerable = true;
        OnEnter.Invoke();
        yield return new WaitForSeconds(startDelay);
        Vector3 oldOffset = this.exitPortal.landing.position - Singleton<Player>.Instance.transform.position;
        PlayerInfo.motor.SetPositionAndRotation(this.exitPortal.landing.position, this.exitPortal.landing.rotation, true);
        ScreenEffects.SnapToTarget(Singleton<Player>.Instance.transform, oldOffset);
        this.exitPortal.OnExit.Invoke();
        PlayerInfo.invulnerable = false;
    }

    void OnDrawGizmosSelected()
    {
        if (landing)
        {
            Gizmos.DrawLine(transform.position, landing.position);
        }
        if (exitPortal)
        {
            // The landing line uses the current gizmo color, and the exit link is drawn in
            // magenta.
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(transform.position, exitPortal.transform.position);
        }
    }
}
