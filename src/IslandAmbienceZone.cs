/*
 * Tracks which island ambience zones the PlayerAudio object is inside, in a static list shared by
 * every instance in the order they were entered. On entry the zone becomes the static current zone
 * if it is the only entry or its ambience kind differs from the entry just before it. Leaving
 * removes it, and the current zone is cleared once the list is empty. Sunrise and sunset handlers
 * are subscribed only while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class IslandAmbienceZone : MonoBehaviour
{
    public static List<GameObject> curZones = new List<GameObject>();

    public enum IslandAmbience
    {
        Forest, ForestNight, Beach, BeachNight, Ocean
    }
    public IslandAmbience thisZone;
    public static IslandAmbienceZone curZone;

    GameManager gm;

    void Start()
    {
        gm = Singleton<GameManager>.Instance;
    }

    void OnEnable()
    {
        TOD_Time.OnSunrise += TriggerDay;
        TOD_Time.OnSunset += TriggerNight;
    }

    void OnDisable()
    {
        TOD_Time.OnSunrise -= TriggerDay;
        TOD_Time.OnSunset -= TriggerNight;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "PlayerAudio")
        {
            curZones.Add(gameObject);

            // With more than one entry this zone is compared with the one entered before it.
            if ((curZones.Count > 1 && thisZone != curZones[curZones.Count-2].GetComponent<IslandAmbienceZone>().thisZone) || curZones.Count <= 1)
            {
                // Example: entering Beach while inside Forest gives [Forest, Beach], so Beach
                // becomes current; entering a second Forest zone inside the first one leaves
                // curZone unchanged.
                curZone = this;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "PlayerAudio")
        {
            if (curZones.Contains(gameObject))
            {
                // List.Remove drops only the first matching entry.
                curZones.Remove(gameObject);
            }
            // While other zones remain listed, curZone keeps its last value, even if that is the
            // zone just left.
            if (curZones.Count == 0)
            {
                curZone = null;
            }
        }
    }

    void TriggerNight()
    {
    }
    void TriggerDay()
    {
    }
}
