/*
 * Plays every sound ID in one of three arrays through the Stem sound manager. With playIn3D set,
 * each sound is placed at this object's position; otherwise it plays without a position.
 * PlaySound, PlaySound2 and PlaySound3 differ only in the array they read. Each one plays all IDs
 * of its array in order within the same call, rather than picking one.
 */
using UnityEngine;

public class PlaySoundClip : MonoBehaviour
{
    public bool playIn3D;
    [Stem.SoundIDAttribute]
    public Stem.ID[] sounds;
    [Stem.SoundIDAttribute]
    public Stem.ID[] sounds2;
    [Stem.SoundIDAttribute]
    public Stem.ID[] sounds3;

    public void PlaySound()
    {
        // An empty array plays nothing.
        if (sounds.Length > 0)
        {
            for (int i = 0; i < sounds.Length; i++)
            {
                if (playIn3D)
                {
                    // The position is read when the call is made.
                    Stem.SoundManager.Play3D(sounds[i], transform.position);
                }
                else
                {
                    Stem.SoundManager.Play(sounds[i], null, null, null, null);
                }
            }
        }
    }

    public void PlaySound2()
    {
        if (sounds2.Length > 0)
        {
            for (int i = 0; i < sounds2.Length; i++)
            {
                if (playIn3D)
                {
                    Stem.SoundManager.Play3D(sounds2[i], transform.position);
                }
                else
                {
                    Stem.SoundManager.Play(sounds2[i], null, null, null, null);
                }
            }
        }
    }

    public void PlaySound3()
    {
        if (sounds3.Length > 0)
        {
            for (int i = 0; i < sounds3.Length; i++)
            {
                if (playIn3D)
                {
                    Stem.SoundManager.Play3D(sounds3[i], transform.position);
                }
                else
                {
                    Stem.SoundManager.Play(sounds3[i], null, null, null, null);
                }
            }
        }
    }
}
