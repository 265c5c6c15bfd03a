/*
 * Places an AudioListener at the player's position plus an offset, and plays one-shot clips at the
 * listener. Awake stores the instance in a static field, searches the scene for any reference left
 * unassigned, and positions the listener once.
 */
using UnityEngine;

public class Player_AudioManager : MonoBehaviour
{
    #region Variables
    
    [SerializeField] private AudioListener listener;

    [SerializeField] private Transform player;

    [SerializeField] private Vector3 offset = Vector3.up;

    public static Player_AudioManager player_AudioManager;

    #endregion

    #region Unity Built-in Methods

    private void Awake()
    {
        player_AudioManager = this;

        if (!listener)
        {
            listener = FindObjectOfType<AudioListener>();
        }

        if (!player)
        {
            // With no transform assigned, a Player component must exist in the scene, or
            // .transform throws.
            player = FindObjectOfType<Player>().transform;
        }
        
        SetDistance();
    }

    #endregion

    #region Move Listener

    /// <summary>
    /// The transform.position terms cancel, so the listener lands at player.position + offset. For
    /// example, a player at (2,0,5) with the default offset puts it at (2,1,5).
    /// </summary>
    public void SetDistance()
    {
        // Raise the listener towards the sky
        listener.transform.position = transform.position + (player.position - transform.position) + offset;
    }

    // Play sound at listener position
    public void PlaySoundAtListener(AudioClip clip)
    {
        // PlayClipAtPoint creates a temporary source at the listener, so the clip plays at full,
        // unattenuated volume.
        AudioSource.PlayClipAtPoint(clip, listener.transform.position);
    }
    
    #endregion
}
