/// <summary>
/// Whether an item needs one hand or both.
/// </summary>
public enum Handedness
{
    OneHanded,
    TwoHanded
}
