/// <summary>
/// Marks a UI element that can be dragged and dropped.
/// </summary>
public interface IDragDropable
{
}
