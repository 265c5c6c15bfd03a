using UnityEngine;

/// <summary>
/// One music change for TrackTrigger.ProcessTrigger: which clip (or track name to seek), on which
/// track, with which fade. A struct, so TrackTrigger's local copy never changes the inspector value.
/// </summary>
[System.Serializable]
public struct TrackFadeSettings
{
    public string trackName;
    /// <summary>When null, the clip is sought by trackName.</summary>
    public AudioClip clip;
    public TrackType track;
    public FadeType fade;
    public float fadeTime;
    [Range(0, 1f)]
    public float volume;
    /// <summary>Start time in the clip, in seconds.</summary>
    public float startRange;
    public bool interrupt;
}
