// Stand-in for the Unity Input System package (UnityEngine.InputSystem): InputControl, one control of a device holding its value.
namespace UnityEngine.InputSystem
{
    /// <summary>A control of a device (a button, a stick, a position), named by its path.</summary>
    public class InputControl
    {
        private readonly string fixedPath;

        internal InputControl(string name, InputDevice device)
        {
            this.name = name;
            this.device = device;
        }

        internal InputControl(string name, string path)
        {
            this.name = name;
            fixedPath = path;
        }

        public string name { get; internal set; }

        public InputDevice device { get; }

        public string path => fixedPath ?? (device == null || device == this ? "/" + name : device.path + "/" + name);
    }

    /// <summary>A control whose value is of type TValue.</summary>
    public class InputControl<TValue> : InputControl where TValue : struct
    {
        private TValue current;

        internal InputControl(string name, InputDevice device) : base(name, device)
        {
        }

        internal TValue value
        {
            get => current;
            set
            {
                TValue old = current;
                current = value;
                Changed(old);
            }
        }

        public TValue ReadValue()
        {
            return current;
        }

        internal virtual void Changed(TValue old)
        {
        }
    }
}
