using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// This class is used to link another input binding that is used as a duplicate.
/// This is used if you add the same binding to a different input binding in the action.
/// The binding will be duplicated and will also be rebound if this behaviour is added
/// to the duplicated action UI.
/// </summary>
public class UIRebindDuplicateBehaviour : MonoBehaviour
{
    /// <summary>
    /// This stays null without inputActionReference, and SetBinding and ResetBinding then throw.
    /// </summary>
    private InputAction inputAction;

    /// <summary>
    /// This reference is used to set a binding to an action.
    /// </summary>
    [Header("Rebind Settings")]
    public InputActionReference inputActionReference;
    /// <summary>
    /// A composite input action, such as a WASD or directional key.
    /// </summary>
    public bool isComposite;
    /// <summary>
    /// The name of the composite input action.
    /// </summary>
    public string compositeName;
    /// <summary>
    /// The part of the composite that is different,
    /// such as up in this case: up, down, left, right.
    /// </summary>
    public string partName;
    /// <summary>
    /// The binding index for the composite part.
    /// Or just for a regular binding.
    /// </summary>
    public int bindingIndex;
    /// <summary>
    /// The action UI component that this duplicate links to.
    /// </summary>
    public UIRebindActionBehaviour actionUI;

    private void OnEnable()
    {
        // bindingIndex is resolved only here, so a composite index is valid only after this
        // component has been enabled.
        SetupInputAction();
    }

    private void SetupInputAction()
    {
        // Get the InputAction from the InputActionReference object.
        // So this is how we know which action to change the bindings for.
        if (inputActionReference)
        {
            // Found it :)
            inputAction = inputActionReference.action;
        }
        else
        {
            // Could not find it
            inputAction = null;
        }
        if (inputAction != null)
        {
            if (!isComposite)
            {
                try
                {
                    // Check that the binding index exists.
                    var temporaryBinding = inputAction.bindings[bindingIndex];
                }
                catch (System.ArgumentOutOfRangeException error)
                {
                    Debug.LogException(error);
                    // Then this action is not rebindable via normal methods.
                    Debug.Log(inputAction.actionMap.name + "/" + inputAction.name);
                }
            }
            else
            {
                // Same resolution as UIRebindActionBehaviour: the inspector index is replaced by
                // the named part's index.
                var composite = inputAction.ChangeCompositeBinding(compositeName);
                // Find all composite next part bindings for the rebind
                var nextPartBinding = composite.NextPartBinding(partName);
                // Set the binding to prepare the rebinding system
                bindingIndex = nextPartBinding.bindingIndex;
            }
        }
    }

    internal void SetBinding(InputBinding bindingOverride)
    {
        // Copies the main binding, including its override, to this index without a clash check.
        inputAction.ApplyBindingOverride(bindingIndex, bindingOverride);
    }

    internal void ResetBinding()
    {
        // Neither redraws nor broadcasts; the caller handles both.
        inputAction.RemoveBindingOverride(bindingIndex);
    }
}
