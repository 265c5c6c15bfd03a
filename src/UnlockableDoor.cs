/*
 * Unlocks a door with the animator's "Unlock" trigger, sounds, particles, object toggling and the
 * onUnlock event. LoadUnlock restores the same state through "InstantUnlock", without sounds,
 * particles or the event.
 */
using Stem;
using UnityEngine;
using UnityEngine.Events;

public class UnlockableDoor : MonoBehaviour
{
    public Animator anim;
    public ParticleSystem unlockParticles;
    [SoundID] public ID[] unlockSounds;
    public UnityEvent onUnlock;
    public GameObject[] turnOffObjects, turnOnObjects;

    public void Unlock()
    {
        anim.SetTrigger("Unlock");
        for (int i = 0; i < unlockSounds.Length; i++)
            SoundManager.Play(unlockSounds[i]);

        if (unlockParticles)
            unlockParticles.Play();

        ToggleObjects();
        onUnlock.Invoke();
    }

    public void LoadUnlock()
    {
        anim.SetTrigger("InstantUnlock");
        ToggleObjects();
    }

    /// <summary>
    /// The off list is processed before the on list, so an object in both lists ends up active.
    /// </summary>
    void ToggleObjects()
    {
        for (int i = 0; i < turnOffObjects.Length; i++)
            turnOffObjects[i].SetActive(false);
        for (int i = 0; i < turnOnObjects.Length; i++)
            turnOnObjects[i].SetActive(true);
    }
}
