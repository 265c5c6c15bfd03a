/// <summary>
/// Highlight style, ordered: values below Outline are tinges, Flash and above are hit flashes.
/// </summary>
public enum CheddarHighlightType
{
    Tinge,
    Outline,
    Flash
}
