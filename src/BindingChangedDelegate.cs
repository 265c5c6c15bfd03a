/// <summary>
/// Raised when a binding of the named input action changes.
/// </summary>
public delegate void BindingChangedDelegate(string inputActionName);
