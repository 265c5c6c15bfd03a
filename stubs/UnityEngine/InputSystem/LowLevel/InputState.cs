// Stand-in for the Unity Input System package (UnityEngine.InputSystem.LowLevel): InputState, MouseState, MouseButton.
using System;

namespace UnityEngine.InputSystem.LowLevel
{
    /// <summary>Writes a new value or device state straight into a control.</summary>
    public static class InputState
    {
        public static void Change<TState>(InputControl control, TState state) where TState : struct
        {
            if (control is InputControl<TState> typed)
            {
                typed.value = state;
            }
            else if (control is InputDevice device)
            {
                device.ApplyState(state);
            }
            else
            {
                throw new ArgumentException($"State of type {typeof(TState).Name} does not fit control '{control.path}'");
            }
        }
    }

    /// <summary>A mouse button.</summary>
    public enum MouseButton
    {
        Left,
        Right,
        Middle,
        Forward,
        Back
    }

    /// <summary>The whole state of a mouse.</summary>
    public struct MouseState
    {
        public Vector2 position;
        public Vector2 delta;
        public Vector2 scroll;
        public ushort buttons;

        public MouseState WithButton(MouseButton button, bool state = true)
        {
            int bit = 1 << (int)button;
            buttons = (ushort)(state ? buttons | bit : buttons & ~bit);
            return this;
        }

        internal bool IsPressed(MouseButton button)
        {
            return (buttons & (1 << (int)button)) != 0;
        }
    }
}
