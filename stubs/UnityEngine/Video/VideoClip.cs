// Stand-in for the Unity engine (UnityEngine.Video): VideoClip with a length; nothing plays.
namespace UnityEngine.Video
{
    /// <summary>A video asset: its length in seconds.</summary>
    public sealed class VideoClip : Object
    {
        public double length { get; set; }
    }
}
