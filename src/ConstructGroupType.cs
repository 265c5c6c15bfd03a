/// <summary>
/// Workbench page a building piece is listed on.
/// </summary>
public enum ConstructGroupType
{
    Building,
    Storage,
    Decoration,
    Farming
}
