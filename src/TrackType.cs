/// <summary>
/// Target track of TrackManager fades; the value indexes TrackManager's two track players, and Both
/// lies outside them.
/// </summary>
public enum TrackType
{
    Music = 0,
    Ambience = 1,
    Both = 2
}
