/// <summary>
/// Glyph carved on a portkey.
/// </summary>
public enum GlyphType
{
}
