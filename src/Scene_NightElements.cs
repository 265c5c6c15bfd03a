/*
 * Each frame, compares the game hour with 6 and 18, switching elementList on for night and off for
 * day. isDay and isNight make SetActive run only when the period changes, so hour 5.9 turns it on
 * once. Exactly 6 or 18 falls in neither range and leaves the current state.
 */
using UnityEngine;

public class Scene_NightElements : MonoBehaviour
{
    public bool isDay;
    public bool isNight;
    public GameObject elementList;

    // Start is called before the first frame update
    void Start(){}

    // Update is called once per frame
    void Update()
    {
        if (Singleton<GameManager>.Instance.timeHour > 6 && Singleton<GameManager>.Instance.timeHour < 18)
        {
            if (isDay == false)
            {
                isDay = true;
                isNight = false;
                TurnOffNight();
            }
        }

        if (Singleton<GameManager>.Instance.timeHour < 6 || Singleton<GameManager>.Instance.timeHour > 18)
        {
            if (isNight == false)
            {
                isDay = false;
                isNight = true;
                TurnOnNight();
            }
        }
    }
    void TurnOnNight() { elementList.SetActive(true); }
    void TurnOffNight() { elementList.SetActive(false); }
}
