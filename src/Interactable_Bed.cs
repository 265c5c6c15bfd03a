/*
 * Bed interaction that lets the player sleep only at night. While enabled it listens to sunrise,
 * sunset and per-minute time events. CheckIfSleepEnabled sets the sleep button from the sky dome's
 * hour, or from GameManager's hour when no sky dome was found. Sleep sets the static isSleeping
 * flag, which all beds share, then advances time through GameManager, saves and heals. Three
 * seconds later ResetTimeVariables restores the light update rate, clears the flag and refreshes
 * the ambience. Selecting the bed shows its canvas and rechecks the button.
 */
using Stem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Interactable_Bed : MonoBehaviour
{
    [Header("General Components")]

    public static bool isSleeping;
    [SerializeField]
    private GameObject canvasGroup;
    [SerializeField]
    private TOD_Sky skyDome;

    [SerializeField]
    private Button sleepButton;
    [SoundID]
    public ID sleepJingle = ID.None;
    [SoundID]
    public ID click = ID.None;

    
    
    private void OnEnable()
    {
        
        TOD_Time.OnSunrise += DisableSleep;
        TOD_Time.OnSunset += EnableSleep;
        TOD_Time.OnMinute += CheckIfSleepEnabled;
    }


    private void OnDisable()
    {
     

        TOD_Time.OnSunrise -= DisableSleep;
        TOD_Time.OnSunset -= EnableSleep;
        TOD_Time.OnMinute -= CheckIfSleepEnabled;
    }
    void Start()
    {
        skyDome = GameObject.Find("Sky Dome").GetComponent<TOD_Sky>();
        canvasGroup.SetActive(false);
        canvasGroup.transform.rotation = Quaternion.Euler(0, 0, 0);

        CheckIfSleepEnabled();
    }

    



    private void EnableSleep()
    {
        sleepButton.interactable = true;
    }

    private void DisableSleep()
    {
        sleepButton.interactable = false;
    }

    private void CheckIfSleepEnabled()
    {
        if (isSleeping)
        {
            DisableSleep();
            return;
        }

        if (skyDome)
        {

            // Night means any hour above 15.9 or below 6.9: at 16.0 or 6.5 sleep is allowed, while
            // at 12.0 or exactly 6.9 it is not.
            if (skyDome.Cycle.Hour > 15.9f || skyDome.Cycle.Hour < 6.9f)
            {
                EnableSleep();
            }
            else
            {
                DisableSleep();
            }
        }

        else
        {
            if(GameManager.Instance)
            {
                if (GameManager.Instance.timeHour > 15.9f || GameManager.Instance.timeHour < 6.9f)
                {
                    EnableSleep();
                }
                else
                {
                    DisableSleep();
                }
            }
        }
    }

    public void Sleep()
    {
        EventHandler.OnCollectGarbage();
        isSleeping = true;
        // The light update interval is held at zero for the length of the sleep, and
        // ResetTimeVariables puts it back to 0.1.
        GameManager.Instance.skyDome.Light.UpdateInterval = 0f;
        GameManager.Instance.Sleep();
        SaveManager.Save(SaveLoadMask.All, true, false, false, "Bed Sleep");
        SoundManager.Play(click);
        SoundManager.Play(sleepJingle);
        sleepButton.interactable = false;
        Invoke("ResetTimeVariables", 3f);
        if (Player.Instance.health.HP < 100)
        {
            // Heals toward 100 but never more than 20 at once: at HP 65 the gap of 35 is capped to
            // 20, while at HP 90 only 10 is added.
            int toHeal = (int)(100 - Player.Instance.health.HP);
            if (toHeal >= 20)
            {
                toHeal = 20;
            }

            Player.Instance.health.Modify(toHeal);
            EventHandler.OnHPChange(Player.Instance.health.maxHP, Player.Instance.health.HP);

        }

        sleepButton.interactable = false;
    }

    public void Save()
    {

        SaveManager.Save(SaveLoadMask.All, true, false, false, "Bed");
        SoundManager.Play(click);
    }

    private void ResetTimeVariables()
    {
        GameManager.Instance.skyDome.Light.UpdateInterval = 0.1f;
        isSleeping = false;
        if (GarneZo.Audio.AmbienceZone.currentAmbience)
        {
            GarneZo.Audio.AmbienceZone.currentAmbience.ChangeAmbienceTOD();
        }

        sleepButton.interactable = false;
    }

    public void Select()
    {
        canvasGroup.SetActive(true);
        CheckIfSleepEnabled();
    }

    public void DeSelect()
    {
        canvasGroup.SetActive(false);
    }

    private void OnBecameVisible()
    {
        this.enabled = true;
    }

    private void OnBecameInvisible()
    {
        // Setting enabled to false also runs OnDisable, which drops the time-event handlers until
        // the bed becomes visible again.
        isSleeping = false;
        this.enabled = false;
    }

  
}
