/*
 * Drives a jukebox panel that lets the player step through a list of songs, play the chosen one
 * and stop it. Opening resets the selection to the first song. Next and Previous change the index
 * and redraw the title, which clamps bad indices back to zero. Play hands the clip to the current
 * music player, if one exists, and Stop asks that player to resume its track list.
 */
using UnityEngine;
using UnityEngine.UI;
using Stem;
using TMPro;
using GarneZo.Audio;

public class JukeboxController : MonoBehaviour
{
    public int selectedTrackIndex = 0;

    [SoundID] 
    public ID openSound;

    public SongClip[] songs;

    public TrackSettings playSettings;

    public GameObject parentUI;

    public TextMeshProUGUI trackText;

    public Button playButton, stopButton;

    public ParticleSystem musicParticles;

    private void Start()
    {
        // Resets the panel to world-aligned rotation at start, whatever the rotation of its
        // parent.
        parentUI.transform.rotation = Quaternion.identity;
    }

    public void OpenUI()
    {
        SoundManager.Play(openSound);
        selectedTrackIndex = 0;
        parentUI.SetActive(true);
        UpdateUI();
    }

    private void UpdateUI()
    {
        // Any out-of-range index resets to 0, so both ends land on the first song. For example,
        // with 3 songs, Next from index 2 gives 3, which becomes 0, and Previous from 0 gives -1,
        // which also becomes 0.
        if (selectedTrackIndex < 0 || selectedTrackIndex > songs.Length - 1)
        {
            selectedTrackIndex = 0;
        }

        trackText.text = songs[selectedTrackIndex].name;
    }

    public void CloseUI()
    {
        parentUI.SetActive(false);
    }

    public void NextTrack()
    {
        selectedTrackIndex++;
        UpdateUI();
    }

    public void PreviousTrack()
    {
        selectedTrackIndex--;
        UpdateUI();
    }

    public void Play()
    {
        // The clip is stored in playSettings whether or not a music player exists; only the
        // one-shot playback depends on MusicPlayer.Current.
        playSettings.track = songs[selectedTrackIndex].clip;

        if (GarneZo.Audio.MusicPlayer.Current)
        {
            GarneZo.Audio.MusicPlayer.Current.PlayTrackOneShot(songs[selectedTrackIndex].clip);
        }

        stopButton.interactable = true;
    }

    public void Stop()
    {
        if (GarneZo.Audio.MusicPlayer.Current)
        {
            GarneZo.Audio.MusicPlayer.Current.ResumeTrackList(0);
        }

        // The play button is re-enabled here. Play only enables the stop button.
        stopButton.interactable = false; 
        playButton.interactable = true;
    }
}

/// <summary>
/// Pairs an audio clip with the title shown in trackText.
/// </summary>
[System.Serializable]
public class SongClip
{
    public AudioClip clip;

    public string name;
}
