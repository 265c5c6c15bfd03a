/// <summary>
/// Shape drawn for a spawn randomizer's positions in the editor.
/// </summary>
public enum GizmoType
{
}
