// Stand-in for the Unity Input System package (UnityEngine.InputSystem): Mouse.
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    /// <summary>A mouse: position, delta and three buttons, written by InputState.Change or WarpCursorPosition.</summary>
    public class Mouse : InputDevice
    {
        private static Mouse s_Current;

        public Mouse()
        {
            name = "Mouse";
            position = new Vector2Control("position", this);
            delta = new Vector2Control("delta", this);
            leftButton = new ButtonControl("leftButton", this);
            rightButton = new ButtonControl("rightButton", this);
            middleButton = new ButtonControl("middleButton", this);
        }

        public static Mouse current
        {
            get
            {
                InputSystem.EnsureStarted();
                return s_Current;
            }
        }

        public Vector2Control position { get; }

        public Vector2Control delta { get; }

        public ButtonControl leftButton { get; }

        public ButtonControl rightButton { get; }

        public ButtonControl middleButton { get; }

        public void WarpCursorPosition(Vector2 position)
        {
            // Here this only writes the position control, and the new value counts at once; Unity
            // also moves the system cursor.
            this.position.value = position;
        }

        public override void MakeCurrent()
        {
            s_Current = this;
        }

        internal override void OnRemoved()
        {
            if (s_Current == this)
            {
                s_Current = null;
                foreach (InputDevice device in InputSystem.devices)
                {
                    if (device is Mouse other)
                    {
                        s_Current = other;
                    }
                }
            }
        }

        internal override object CopyStateObject()
        {
            MouseState state = new MouseState { position = position.value, delta = delta.value };
            state.WithButton(MouseButton.Left, leftButton.isPressed);
            state.WithButton(MouseButton.Right, rightButton.isPressed);
            state.WithButton(MouseButton.Middle, middleButton.isPressed);
            return state;
        }

        internal override void ApplyState(object state)
        {
            if (state is MouseState mouse)
            {
                // The scroll of the state is dropped here, since this stub has no scroll control;
                // Unity's Mouse has one that takes it.
                position.value = mouse.position;
                delta.value = mouse.delta;
                leftButton.value = mouse.IsPressed(MouseButton.Left) ? 1f : 0f;
                rightButton.value = mouse.IsPressed(MouseButton.Right) ? 1f : 0f;
                middleButton.value = mouse.IsPressed(MouseButton.Middle) ? 1f : 0f;
            }
        }
    }
}
