// Stand-in for Stem (audio): SoundSpawner, the package's sample script that names the sound it spawns.
using UnityEngine;

/// <summary>Sample script of the audio package: plays the sound named soundName; only the name is kept.</summary>
public class SoundSpawner : MonoBehaviour
{
    public string soundName;
}
