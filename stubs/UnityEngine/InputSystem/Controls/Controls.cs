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

    /// <summary>
    /// A button: pressed from the press point 0.5 up. A change counts for the next input update
    /// (InputSystem.Update), which is the frame wasPressedThisFrame / wasReleasedThisFrame report.
    /// </summary>
    public class ButtonControl : AxisControl
    {
        private int pressedUpdate = -1;
        private int releasedUpdate = -1;

        internal ButtonControl(string name, InputDevice device) : base(name, device)
        {
        }

        public bool isPressed => value >= 0.5f;

        public bool wasPressedThisFrame => pressedUpdate == InputSystem.updateCount;

        public bool wasReleasedThisFrame => releasedUpdate == InputSystem.updateCount;

        internal override void Changed(float old)
        {
            bool was = old >= 0.5f;
            if (!was && isPressed)
            {
                pressedUpdate = InputSystem.updateCount + 1;
            }
            else if (was && !isPressed)
            {
                releasedUpdate = InputSystem.updateCount + 1;
            }
        }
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
