// Stand-in for the Unity Input System package (UnityEngine.InputSystem.Controls): axis, button, vector and stick controls.
namespace UnityEngine.InputSystem.Controls
{
    /// <summary>A float control.</summary>
    public class AxisControl : InputControl<float>
    {
        internal AxisControl(string name, InputDevice device) : base(name, device)
        {
        }
    }

    /// <summary>A button: pressed from the press point 0.5 up.</summary>
    public class ButtonControl : AxisControl
    {
        internal ButtonControl(string name, InputDevice device) : base(name, device)
        {
        }

        public bool isPressed => value >= 0.5f;
    }

    /// <summary>A two-axis control such as a position or a delta.</summary>
    public class Vector2Control : InputControl<Vector2>
    {
        internal Vector2Control(string name, InputDevice device) : base(name, device)
        {
        }
    }

    /// <summary>A thumbstick.</summary>
    public class StickControl : Vector2Control
    {
        internal StickControl(string name, InputDevice device) : base(name, device)
        {
        }
    }
}
