/*
 * Stops or plays the ParticleSystem on the same GameObject through two private methods.
 */
using UnityEngine;

public class ParticleTester : MonoBehaviour
{
    void Stop()
    {

        GetComponent<ParticleSystem>().Stop();
    }
    
    void Play()
    {

        GetComponent<ParticleSystem>().Play();
    }
}
