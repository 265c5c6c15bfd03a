/// <summary>
/// Cave zone mood: Corrupt darkens the main light, Normal restores it.
/// </summary>
public enum CaveAmbience
{
    Normal,
    Corrupt
}
