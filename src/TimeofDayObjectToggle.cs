/*
 * Shows exactly one of its objects according to the game manager's hour and hides the rest. It
 * rechecks at start and whenever a renderer on this object becomes visible.
 */
using UnityEngine;

public class TimeofDayObjectToggle : MonoBehaviour
{
    public GameObject[] objects;

    /// <summary>
    /// Get the time of day and set to the correct objects.
    /// </summary>
    private void SetObject()
    {
        //6AM - 9AM
        if (Singleton<GameManager>.Instance.timeHour > 5.5f && Singleton<GameManager>.Instance.timeHour < 9)
        {
            for (int i = 0; i < objects.Length; ++i)
                objects[i].SetActive(false);
            // Index 0 serves both the morning and the evening window; index 1 is day and index 2
            // is night, so the array needs at least three entries.
            objects[0].SetActive(true);
        }
        //4pm - 7pm
        else if (Singleton<GameManager>.Instance.timeHour > 16 && Singleton<GameManager>.Instance.timeHour < 19)
        {
            for (int i = 0; i < objects.Length; ++i)
                objects[i].SetActive(false);
            objects[0].SetActive(true);
        }
        //7pm - 5:30am
        else if ((Singleton<GameManager>.Instance.timeHour > 19 || Singleton<GameManager>.Instance.timeHour < 5.5f))
        {
            for (int i = 0; i < objects.Length; ++i)
                objects[i].SetActive(false);
            objects[2].SetActive(true);
        }
        //Daytime
        else
        {
            // An hour of exactly 19 or exactly 5.5 fails every earlier test and lands here as
            // daytime.
            for (int i = 0; i < objects.Length; ++i)
                objects[i].SetActive(false);
            objects[1].SetActive(true);
        }
    }

    private void Start()
    {
        SetObject();
    }

    private void OnBecameVisible()
    {
        SetObject();
    }
}
