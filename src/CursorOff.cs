/*
 * Exposes an audio mixer group to the inspector; Awake is empty.
 */
using UnityEngine;
using UnityEngine.Audio;

public class CursorOff : MonoBehaviour
{
    public AudioMixerGroup mixer;

    void Awake()
    {
    }
}
