/*
 * Holds inspector data only: a track player, an active zone count, a 0 to 1 volume and a fade
 * time.
 */
using UnityEngine;
using GarneZo.Audio;

public class MusicZone : MonoBehaviour
{
    public TrackPlayer trackPlayer;
    public int activeZones;
    [Range(0, 1)]
    public float volume = 1;
    public float fadeTime = 2;
}
