/*
 * After startDelay seconds, plays every ID in spawnSound once. It plays them at this object's
 * position when sound3D is set, and without a position otherwise.
 */
using Stem;
using UnityEngine;

public class RandomSpawnSound : MonoBehaviour
{
    #region Variables

    public float startDelay;
    
    public bool sound3D;

    [SoundID]
    public ID[] spawnSound;

    #endregion

    #region Unity Built-in Methods

    private void Start()
    {
        // Invoke finds the method by name; nameof keeps the call valid through renames.
        Invoke(nameof(PlaySound), startDelay);
    }

    #endregion

    #region Play Sound

    private void PlaySound()
    {
        if (spawnSound.Length > 0)
        {
            for (int i = 0; i < spawnSound.Length; i++)
            {
                if (sound3D)
                    SoundManager.Play3D(spawnSound[i], transform.position);
                else
                    SoundManager.Play(spawnSound[i]);
            }
        }
    }

    #endregion
}
