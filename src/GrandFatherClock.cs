/*
 * Turns a clock hand to the game hour, setting it on enable and again on every minute event.
 */
using UnityEngine;

public class GrandFatherClock : MonoBehaviour
{
    public Transform clockhand;

    void OnEnable()
    {
        UpdateClockHand();
        TOD_Time.OnMinute += UpdateClockHand;
    }

    void OnDisable()
    {
        TOD_Time.OnHour -= UpdateClockHand;
        TOD_Time.OnMinute -= UpdateClockHand;
    }

    void UpdateClockHand()
    {
        if (clockhand)
        {
            // The hour is truncated and folded to 12-hour time: 14.75 becomes 2, giving -60
            // degrees about Z, which is 30 degrees per hour.
            int hours = (int)Singleton<GameManager>.Instance.timeHour;
            if (hours > 12)
            {
                hours -= 12;
            }
            int degree = 30 * hours;
            clockhand.transform.localEulerAngles = new Vector3(0, 0, degree * -1);
        }
    }
}
