/// <summary>
/// Raised when the active control scheme changes ("Gamepad" or "Keyboard&amp;Mouse").
/// </summary>
public delegate void ActiveControlSchemeChangedDelegate(string controlScheme);
