/*
 * Gates a player reposition action behind a cooldown that keeps counting down even while the
 * component is disabled. Update subtracts unscaled frame time from coolDown, shows either the
 * remaining time or "Reset", and calls ResetButton, which hides the timer fill and makes the
 * button interactable once the cooldown is used up. ResetPosition does nothing while cooling down,
 * while a reset is already running or when the player is dead. Otherwise it unpauses the game and
 * starts the player's reposition coroutine.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResetPositionButton : MonoBehaviour
{
    public const int COOLDOWN_MINUTES = 0;

    public TimeSpan coolDown;
    public GameObject confirmationWindow;
    public Image timerFill;
    public Button resetButton;
    public TMP_Text coundDownText;

    private TimeSpan deltaTimeSpan;
    private bool countDownStarted = false;
    private float offTime;

    private void Awake()
    {
        // Initial value; Update refreshes it every frame with that frame's own delta.
        deltaTimeSpan = TimeSpan.FromSeconds(Time.deltaTime);
        // Starts disabled, so the countdown in Update does not run until something enables the
        // component.
        enabled = false;
    }

    void OnEnable()
    {
        confirmationWindow.SetActive(false);
        // Removes the time spent disabled, using offTime from OnDisable: if it was disabled at 100
        // s and enabled again at 130 s, 30 s come off the cooldown.
        coolDown = coolDown.Subtract(TimeSpan.FromSeconds(Time.time - offTime));
        ResetButton();
    }

    public void Update()
    {
        // Uses unscaled time, so the countdown keeps running while Time.timeScale is 0.
        deltaTimeSpan = TimeSpan.FromSeconds(Time.unscaledDeltaTime);
        coolDown = coolDown.Subtract(deltaTimeSpan);
		coundDownText.text = coolDown.TotalSeconds > 0 ? coolDown.ToString(@"hh\:mm\:ss") : "Reset";
		timerFill.fillAmount = coolDown.TotalSeconds > 0 ? Mathf.InverseLerp(0f, 0f, (float)coolDown.TotalSeconds) : 1f;

		if (coolDown.TotalSeconds <= 0 && countDownStarted)
        {
			ResetButton();
        }
    }

    private void ResetButton()
    {
        if(coolDown.TotalSeconds <= 0)
        {
			countDownStarted = false;
			timerFill.gameObject.SetActive(false);
			resetButton.interactable = true;
		}
    }

    public void ResetPosition()
    {
        if (coolDown.TotalSeconds > 0 || PlayerInfo.playerResetting || PlayerInfo.playerState == States.Dead) return;

        PauseMenu.Instance.UnPauseGame();
        PlayerInfo.repositionRoutine = PlayerInfo.player.StartCoroutine(PlayerInfo.player.RepositionStuckPlayer());
        // Set after the coroutine starts; the guard above checks this flag to reject further
        // presses.
        PlayerInfo.playerResetting = true;
    }

    private void OnDisable()
    {
        confirmationWindow.SetActive(false);
        offTime = Time.time;
    }
}
