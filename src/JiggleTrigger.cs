/*
 * When a collider tagged "Player" enters this trigger, the object plays an optional positional
 * sound and starts a jiggle with the configured tilt strength. The component enables itself while
 * a renderer on it is visible and disables itself while it is not.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.AI;
using TheKiwiCoder;
using FIMSpace.Jiggling;
using Stem;
using GarneZo.EnergyBolt;

public class JiggleTrigger : MonoBehaviour
{
    public FJiggling_Simple jiggle;
    public float jigStr;

    [SoundID]
    public ID jiggleSound;

    public void Jiggle()
    {
        // A sound ID of None skips the audio but still jiggles.
        if (jiggleSound != ID.None)
        {
            SoundManager.Play3D(jiggleSound, transform.position);
        }

        jiggle.JiggleTiltValue = jigStr;
        jiggle.StartJiggle();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Jiggle();
        }
    }

    private void OnBecameVisible()
    {
        this.enabled = true;
    }

    private void OnBecameInvisible()
    {
        this.enabled = false;
    }
}
