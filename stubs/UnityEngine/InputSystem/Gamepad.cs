// Stand-in for the Unity Input System package (UnityEngine.InputSystem): Gamepad.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>A gamepad; none is connected unless the host adds one.</summary>
    public class Gamepad : InputDevice
    {
        private static Gamepad s_Current;

        /// <summary>
        /// Only the right stick and its press exist here; the package's Gamepad has many more
        /// controls.
        /// </summary>
        public Gamepad()
        {
            name = "Gamepad";
            rightStick = new StickControl("rightStick", this);
            rightStickButton = new ButtonControl("rightStickPress", this);
        }

        public static Gamepad current
        {
            get
            {
                InputSystem.EnsureStarted();
                return s_Current;
            }
        }

        public StickControl rightStick { get; }

        public ButtonControl rightStickButton { get; }

        public override void MakeCurrent()
        {
            s_Current = this;
        }

        internal override void OnRemoved()
        {
            if (s_Current == this)
            {
                s_Current = null;
            }
        }
    }
}
