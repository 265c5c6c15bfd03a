// Stand-in for the Unity Input System package (UnityEngine.InputSystem): InputValue, the argument of PlayerInput's messages.
namespace UnityEngine.InputSystem
{
    /// <summary>The value of the action a PlayerInput message is about.</summary>
    public class InputValue
    {
        internal InputAction.CallbackContext context;

        public bool isPressed => context.ReadValueAsButton();

        public TValue Get<TValue>() where TValue : struct
        {
            return context.ReadValue<TValue>();
        }

        public object Get()
        {
            return context.ReadValueAsObject();
        }
    }
}
