// Stand-in for the Unity Input System package (UnityEngine.InputSystem): InputActionReference.
namespace UnityEngine.InputSystem
{
    /// <summary>An asset that points at one action.</summary>
    public class InputActionReference : ScriptableObject
    {
        private InputAction m_Action;

        public InputAction action => m_Action;

        public void Set(InputAction action)
        {
            m_Action = action;
        }

        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.Set(action);
            return reference;
        }
    }
}
