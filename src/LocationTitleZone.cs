/*
 * Shows an area title when the player enters this trigger, with an optional once-only limit and a
 * 30-second cooldown. A static curTitle, shared by all zones, stops the same title from being
 * shown twice in a row.
 */
using UnityEngine;
using UnityEngine.Events;

public class LocationTitleZone : MonoBehaviour
{
    public static string curTitle;

    public string areaTitle;
    public UnityEvent onTrigger;
    public bool triggersOnce = true;
    public bool triggered;

    private float lastTime;

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            // Passes when the zone is not once-only, or is once-only and has not fired yet.
            if(triggersOnce == true && triggered == false || triggersOnce == false)
            {
                // lastTime starts at 0, so the first entry passes; after a show at 12 s, the next
                // can come at 42 s or later.
                if(lastTime <= 0 || lastTime + 30.0f <= Time.time)
                {
                    ShowTitle();
                }
            }
        }
    }

    /// <summary>
    /// The cooldown and triggered flag are set before the blank and same-title checks, so those
    /// cases still use up a once-only zone and restart the cooldown.
    /// </summary>
    public void ShowTitle()
    {
        lastTime = Time.time;
        triggered = true;

        if (string.IsNullOrWhiteSpace(areaTitle))
            return;

        if (areaTitle == curTitle)
            return;

        curTitle = areaTitle;
        LocationTitleController.Instance.Animate(areaTitle);
        onTrigger.Invoke();
    }
}
