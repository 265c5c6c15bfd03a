/*
 * Staggers sound starts: on enable every source stops, then after a random delay between 0 and
 * startDelayRange, each enabled source plays.
 */
using UnityEngine;

public class SoundLoopStartDelay : MonoBehaviour
{
    public float startDelayRange = .5f;
    public AudioSource[] sources;

    private void OnEnable()
    {
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i].Stop();
        }
        Invoke("TurnOnSound", Random.Range(0, startDelayRange));
    }
    private void TurnOnSound()
    {
        for (int i = 0; i < sources.Length; i++)
        {
            // Sources disabled during the delay are skipped.
            if (sources[i].enabled)
            {
                sources[i].Play();
            }
        }
    }
}
