/*
 * Shows or hides a set of objects by whether the game manager's hour counts as night. It rechecks
 * at start, on enable, and on each TOD_Time sunrise, sunset and hour event. The handlers are
 * removed in OnDisable, so those events do not switch a disabled component.
 */
using UnityEngine;

public class TimeBasedObjectToggle : MonoBehaviour
{

    public GameObject[] objects;

    public bool onAtNight;

    private void Start()
    {
        SwitchObjects();
    }

    void OnEnable()
    {
        SwitchObjects();
        TOD_Time.OnSunrise += SwitchObjects;
        TOD_Time.OnSunset += SwitchObjects;
        TOD_Time.OnHour += SwitchObjects;

    }
    void OnDisable()
    {
        TOD_Time.OnSunrise -= SwitchObjects;
        TOD_Time.OnSunset -= SwitchObjects;
        TOD_Time.OnHour -= SwitchObjects;
    }

    private void SwitchObjects()
    {
        // Night is any hour above 17.9 or below 4.9, so 18.0 and 3.0 count as night and 12.0 as
        // day; onAtNight picks which half shows the objects.
        if (Singleton<GameManager>.Instance.timeHour > 17.9f || Singleton<GameManager>.Instance.timeHour < 4.9f)
        {
            if (onAtNight == true)
            {
                SetObjects(true);
            }
            else
            {
                SetObjects(false);
            }
        }
        else
        {
            if (onAtNight == true)
            {
                SetObjects(false);
            }
            else
            {
                SetObjects(true);

            }
        }
    }

    /// <summary>
    /// Goes through list of world objects that need to be disabled or enabled.
    /// </summary>
    /// <param name="enabled"></param>
    private void SetObjects(bool enabled)
    {
        bool _enabled = enabled;
        for (int i = 0; i < objects.Length; ++i)
        {
            objects[i].SetActive(_enabled);
        }
    }
}
