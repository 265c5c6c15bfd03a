// Stand-in for the Unity Input System package (UnityEngine.InputSystem): InputActionType and InputActionPhase.
namespace UnityEngine.InputSystem
{
    /// <summary>How an action reacts to its value.</summary>
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    /// <summary>Where an action is in its started / performed / canceled cycle.</summary>
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }
}
