/*
 * Plays a particle effect lasting the given crit window time, optionally tinted.
 */
using UnityEngine;

public class CritIndicator : MonoBehaviour
{
    public ParticleSystem indicator;
    public SelfDestruct destructor;

    public void IndicateCritWindow(float time)
    {
        // Keeps the self-destruct timer at least 0.2 s past the window so the object outlives the
        // particles.
        if (destructor.selfdestruct_in < time)
        {
            destructor.selfdestruct_in = time + 0.2f;
        }

        var indicatorMain = indicator.main;
        indicatorMain.startLifetime = time;
        indicatorMain.startColor = Color.white;
        indicator.Play();
    }

    public void IndicateCritWindow(float time, Color c)
    {
        IndicateCritWindow(time);

        var indicatorMain = indicator.main;
        indicatorMain.startColor = c;
    }
}
