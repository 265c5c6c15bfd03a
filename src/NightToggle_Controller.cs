/*
 * Shows or hides one group of night-only objects when the game manager raises its night-start and
 * day-start events, either at once or, with randomizeOnTime set, after a random delay. Start
 * subscribes both handlers. If the current hour is above 19 or below 5, it also switches the
 * objects on through a zero-delay coroutine, so a scene that loads at night starts lit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NightToggle_Controller : MonoBehaviour
{
    public GameObject nightElements;

    public bool randomizeOnTime;

    void Start()
    {
        Singleton<GameManager>.Instance.nightStartEvent.AddListener(TurnOnElements);
        Singleton<GameManager>.Instance.dayStartEvent.AddListener(TurnOffElements);

        if (Singleton<GameManager>.Instance.timeHour > 19 || Singleton<GameManager>.Instance.timeHour < 5)
        {
            StartCoroutine(TurnOn(0));
        }
    }

    void TurnOnElements()
    {
        if (randomizeOnTime == false)
        {
            nightElements.SetActive(true);
        }


        if (randomizeOnTime == true)
        {
            // Random.Range with int arguments excludes the upper bound, so the delay is a whole
            // number from 1 to 4 seconds.
            int timeValue = UnityEngine.Random.Range(1, 5);
            StartCoroutine(TurnOn(timeValue));
        }
    }

    void TurnOffElements()
    {
        if(randomizeOnTime == false)
        {
            nightElements.SetActive(false);
        }

        if (randomizeOnTime == true)
        {
            int timeValue = UnityEngine.Random.Range(1, 5);
            StartCoroutine(TurnOff(timeValue));
        }
    }
    /// <summary>
    /// TurnOn and TurnOff only wait and then call SetActive.
    /// </summary>
    IEnumerator TurnOn(int delay)
    {
        yield return new WaitForSeconds(delay);
        nightElements.SetActive(true);
    }
    IEnumerator TurnOff(int delay)
    {
        yield return new WaitForSeconds(delay);
        nightElements.SetActive(false);
    }
}
