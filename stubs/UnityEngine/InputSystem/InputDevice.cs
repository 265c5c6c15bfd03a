// Stand-in for the Unity Input System package (UnityEngine.InputSystem): InputDevice.
namespace UnityEngine.InputSystem
{
    /// <summary>An input device; added to and removed from InputSystem.devices.</summary>
    public class InputDevice : InputControl
    {
        public InputDevice() : base("Device", (InputDevice)null)
        {
        }

        /// <summary>True for the devices the platform reports (here: the default mouse).</summary>
        public bool native { get; internal set; }

        public bool added { get; internal set; }

        public virtual void MakeCurrent()
        {
        }

        public void CopyState<TState>(out TState state) where TState : struct
        {
            object copy = CopyStateObject();
            state = copy is TState typed ? typed : default;
        }

        internal virtual object CopyStateObject()
        {
            return null;
        }

        internal virtual void ApplyState(object state)
        {
        }

        internal virtual void OnRemoved()
        {
        }
    }
}
