// Stand-in for Stem (audio): the inspector attributes that mark ID fields.
using UnityEngine;

namespace Stem
{
    /// <summary>Marks an ID field as naming a sound.</summary>
    public class SoundIDAttribute : PropertyAttribute
    {
    }

    /// <summary>Marks an ID field as naming a music player.</summary>
    public class MusicPlayerIDAttribute : PropertyAttribute
    {
    }

    /// <summary>Marks an ID field as naming a playlist.</summary>
    public class PlaylistIDAttribute : PropertyAttribute
    {
    }
}
