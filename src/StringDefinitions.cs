/// <summary>
/// Shared input names: the control schemes, the virtual mouse layout, and the UI layer's mask.
/// </summary>
public static class StringDefinitions
{
    public const string gamepadBinding = GameInputManager.GAMEPAD_SCHEME;
    public const string keyboardMouseBinding = GameInputManager.KEYBOARD_SCHEME;
    public const string virtualMouseDevice = "VirtualMouse";
    /// <summary>Layer mask of Unity's built-in "UI" layer (layer 5).</summary>
    public const int UI_LAYER = 1 << 5;
}
