/// <summary>
/// How a track starts: fade the old one out first, fade in over it, cross-fade, overlay, stop or resume.
/// </summary>
public enum FadeType
{
    None,
    FadeOutTo,
    FadeInTo,
    Cross,
    Overlay,
    Stop,
    Resume
}
