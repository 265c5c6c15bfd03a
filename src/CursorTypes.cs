/// <summary>
/// Cursor icon; the number indexes Cursor_Manager's cursor textures and sprites (None is never shown).
/// </summary>
public enum CursorTypes
{
    Normal,
    Click,
    Grab,
    GrabClick,
    Edit,
    None
}
