/// <summary>
/// Raised when the current input action map changes.
/// </summary>
public delegate void CurrentActionMapChangedDelegate(string actionMapName);
