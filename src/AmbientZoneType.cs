/// <summary>
/// EnterZone zones latch on entry; overlap zones play while a collider is inside them.
/// </summary>
public enum AmbientZoneType
{
    EnterZone,
    OverlapZone
}
