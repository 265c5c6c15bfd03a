using System;

namespace GarneZo.Audio
{
    /// <summary>
    /// What an AmbienceZone listens to: the hourly clock (Ambience) and/or the music track's end (Music).
    /// </summary>
    [Flags]
    public enum ZoneSubscription
    {
        Ambience = 1 << 0,
        Music = 1 << 1,
        All = Ambience | Music
    }
}
