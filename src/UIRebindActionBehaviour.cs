using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.InputSystem.LowLevel;

/// <summary>
/// Rebinds one binding of one action, rejects clashes and asks again, and mirrors the result to
/// UIRebindDuplicateBehaviour components on the same object.
/// </summary>
public class UIRebindActionBehaviour : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private InputAction inputAction;
    private InputActionRebindingExtensions.RebindingOperation rebindOperation;
    private UIRebindDuplicateBehaviour[] duplicates;

    public bool allowRebind = true;
    /// <summary>
    /// A snapshot taken before each rebind and reapplied on cancel or clash.
    /// </summary>
    private InputBinding previousBinding;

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
    /// A duplicate action that is directly related to this one,
    /// and should be updated when a rebind occurs.
    /// </summary>
    public UIRebindActionBehaviour[] duplicateActions;

    [Header("UI Display")]
    public TextMeshProUGUI bindingNameDisplayText;

    [Header("UI Display - Buttons")]
    public Button rebindButton;

    public GameObject resetButtonObject;

    [Header("UI Display - Listening Text")]
    public GameObject listeningForInputObject;

    public TMP_Text listeningForInputText;

    public void UpdateBehaviour()
    {
        UpdateBindingDisplayUI();
    }

    private void OnEnable()
    {
        // Setup must come first, because the composite bindingIndex is only resolved there.
        SetupInputAction();
        UpdateBindingDisplayUI();

        // Lazily find any applicable duplicate behaviours
        duplicates = GetComponents<UIRebindDuplicateBehaviour>();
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
            // A plain binding keeps the inspector index. An out-of-range index is only logged
            // here, and later indexing with it throws.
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
                // For composites, the inspector index is overwritten by the index of part partName
                // inside composite compositeName.
                var composite = inputAction.ChangeCompositeBinding(compositeName);
                // Find all composite next part bindings for the rebind
                var nextPartBinding = composite.NextPartBinding(partName);
                // Set the binding to prepare the rebinding system
                bindingIndex = nextPartBinding.bindingIndex;
            }
        }
    }

    public void ButtonPressedStartRebind()
    {
        PauseMenu.Instance.rebindPopup.Show();
        StartRebindProcess();
    }

    private void StartRebindProcess()
    {
        // Disable the rebind button, see RebindCompleted()
        if (rebindButton) rebindButton.enabled = false;
        // Hide other visual content
        ToggleGameObjectState(resetButtonObject, false);
        // bindingNameDisplayText must be assigned, because unlike the buttons it is not
        // null-checked.
        ToggleGameObjectState(bindingNameDisplayText.gameObject, false);

        // Snapshot the binding, including any current override, so a cancel or a clash can put it
        // back.
        previousBinding = inputAction.bindings[bindingIndex];

        // No control cancels the rebind directly. Escape or gamepad Start get bound like any key
        // and are rolled back in RebindCompleted. Mouse position and delta are excluded so that
        // moving the mouse does not complete the rebind.
        rebindOperation = inputAction.PerformInteractiveRebinding(bindingIndex)
            .WithCancelingThrough(string.Empty) // No cancel control; cancel keys are checked on completion.
            .WithControlsExcluding("<Mouse>/position") // Ignore mouse position.
            .WithControlsExcluding("<Mouse>/delta") // Ignore mouse movement.
            .OnMatchWaitForAnother(0.1f) // Wait briefly for a better matching control.
            .OnCancel(_ => RebindCompleted(_))
            .OnComplete(_ => RebindCompleted(_))
            .Start();
    }

    /// <param name="operation">The rebiding operation.</param>
    private void RebindCompleted(InputActionRebindingExtensions.RebindingOperation operation)
    {
        // The default result is no error
        var hasError = false;
        // Check if the player of the game cancelled manually...
        var cancelled = operation.canceled;
        // Any candidate equal to one of these paths, ignoring case, counts as a cancel, not only
        // the chosen control.
        if (!cancelled)
        {
            // Check for keyboard or gamepad overrides...
            foreach (var control in operation.candidates)
            {
                // Cancel rebinding if input is keyboard escape
                if (string.Compare(control.path, "/Keyboard/escape", true) == 0
                    // Or gamepad start
                    || string.Compare(control.path, "/Gamepad/start", true) == 0)
                {
                    cancelled = true;
                    break;
                }
            }
        }
        // Check if the system performed a valid rebinding (of a new key)
        if (!cancelled)
        {
            // Passing false skips the downward scan, but the same-action composite check still
            // runs.
            hasError = IsDuplicateBinding(inputAction, bindingIndex, false);
            if (!hasError)
            {
                if (duplicates != null)
                {
                    // Set the same binding to any duplicate binding components
                    foreach (var duplicate in duplicates)
                    {
                        // Each duplicate applies the new binding at its own binding index.
                        duplicate.SetBinding(inputAction.bindings[bindingIndex]);
                    }
                }

                if (duplicateActions != null)
                {
                    // Update the duplicate action UI from any duplicate behaviours
                    foreach (var duplicate in duplicateActions)
                    {
                        // Only the display of duplicateActions is redrawn; their bindings are not
                        // changed here.
                        duplicate.UpdateBindingDisplayUI();
                    }
                }
            }
        }
        else
        {
            // A cancel restores the snapshot, so nothing is broadcast for it below.
            inputAction.ApplyBindingOverride(bindingIndex, previousBinding);
        }

        // Null marks that no rebind is running; OnPointerEnter relies on this.
        rebindOperation.Dispose();
        rebindOperation = null;

        // On a clash the popup stays open and the buttons stay hidden until the player gives a
        // non-clashing input or cancels.
        if (!hasError)
        {
            RestoreUI();

            if (!cancelled)
            {
                // Broadcast the display bindings event
                GameInputManager.BindingChanged(inputAction);
            }
        }
        else
        {
            // Undo the clashing binding before warning and listening again.
            inputAction.ApplyBindingOverride(bindingIndex, previousBinding);
            PauseMenu.Instance.rebindPopup.ShowWarning();
            // Start the process again
            StartRebindProcess();
        }
    }

    private void RestoreUI()
    {
        // Mirrors StartRebindProcess: hide the popup, then re-enable and show what it hid.
        PauseMenu.Instance.rebindPopup.Hide();

        // Restore the UI elements
        if (rebindButton) rebindButton.enabled = true;
        ToggleGameObjectState(resetButtonObject, true);
        ToggleGameObjectState(bindingNameDisplayText.gameObject, true);
        // Update the UI display
        UpdateBindingDisplayUI();
        // Select nothing in the event system (deselect)
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Duplicates reset their own index; duplicateActions only redraw.
    /// </summary>
    public void ButtonPressedResetBinding()
    {
        ResetBinding();
        if (duplicates != null)
        {
            // Reset binding for any duplicates
            foreach (var duplicate in duplicates)
            {
                duplicate.ResetBinding();
            }
        }

        if (duplicateActions != null)
        {
            // Update the duplicate action UI from any duplicate behaviours
            foreach (var duplicate in duplicateActions)
            {
                duplicate.UpdateBindingDisplayUI();
            }
        }
    }

    /// <summary>
    /// Broadcasts even when the binding had no override.
    /// </summary>
    public void ResetBinding()
    {
        // Remove override (resets to the default binding).
        inputAction.RemoveBindingOverride(bindingIndex);
        // Update the UI display
        UpdateBindingDisplayUI();
        // Broadcast the display bindings event
        GameInputManager.BindingChanged(inputAction);
    }

    /// <summary>
    /// Updates the UI using the current input action and binding index.
    /// </summary>
    internal void UpdateBindingDisplayUI()
    {
        // Check the input action exists and display it in the UI
        if (inputAction != null)
        {
            try
            {
                // An out-of-range index is logged, and the text is left unchanged.
                var binding = inputAction.bindings[bindingIndex];
                // Get the full path with all overrides
                var effectivePath = binding.effectivePath;
                // Humanize the action otherwise no one will know what A, B, X, Y, 1, 2, 3, 4 buttons are.
                var displayString = InputControlPath.ToHumanReadableString(effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
                // The layout comes from the path, for example "Keyboard" from "<Keyboard>/space",
                // and is passed on unchanged.
                var deviceLayoutName = InputControlPath.TryGetDeviceLayout(effectivePath);
                // Update the display
                bindingNameDisplayText.SetText(GameInputManager.GetDisplayIcon(deviceLayoutName, displayString));
                ToggleGameObjectState(bindingNameDisplayText.gameObject, true);
            }
            catch (System.ArgumentOutOfRangeException error)
            {
                Debug.LogException(error);
                // Then this action is not rebindable via normal methods.
                Debug.Log(inputAction.actionMap.name + "/" + inputAction.name);
            }
        }

        // rebindButton must be assigned here. It is enabled only when an action exists and
        // allowRebind is set.
        rebindButton.enabled = inputAction != null && allowRebind;
    }

    private void ToggleGameObjectState(GameObject targetGameObject, bool newState)
    {
        if (targetGameObject)
        {
            targetGameObject.SetActive(newState);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (allowRebind)
        {
            // The reset button shows only when no rebind is running and the binding has an
            // override.
            if (rebindOperation == null)
            {
                ToggleGameObjectState(resetButtonObject, HasRebinding());
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (allowRebind)
        {
            // Hidden on exit whether or not a rebind is running.
            ToggleGameObjectState(resetButtonObject, false);
        }
    }

    private bool HasRebinding()
    {
        if (inputAction != null)
        {
            var currentBinding = inputAction.bindings[bindingIndex];
            return currentBinding.hasOverrides;
        }
        return false;
    }

    /// <summary>
    /// The map searched is the field's action; the shown caller passes that same action.
    /// </summary>
    private bool IsDuplicateBinding(InputAction action, int bindingIndex, bool allCompositeParts)
    {
        var newBinding = action.bindings[bindingIndex];

        // Check all actions for duplicate bindings
        foreach (var binding in inputAction.actionMap.bindings)
        {
            // Skip the same binding being rebound
            if (binding.action == newBinding.action)
            {
                continue;
            }

            // Check if the new binding matches one of the old ones
            if (binding.effectivePath == newBinding.effectivePath)
            {
                Debug.Log("Duplicate binding found: " + newBinding.effectivePath);
                return true;
            }
        }

        // If this is a composite part, then we need to check the action's other bindings too
        if (newBinding.isPartOfComposite)
        {
            // Check adjacent composite bindings...
            for (var i = 0; i < action.bindings.Count; i++)
            {
                // Skip the same binding being rebound
                if (i == bindingIndex)
                {
                    continue;
                }

                if (action.bindings[i].effectivePath == newBinding.effectivePath)
                {
                    Debug.Log("Duplicate binding found in composite: " + newBinding.effectivePath);
                    return true;
                }
            }
        }

        // Check composite part bindings
        if (allCompositeParts)
        {
            // Go downward on index until finding a non-composite to check
            for (var i = bindingIndex - 1; i > 0 && action.bindings[i].isPartOfComposite; --i)
            {
                if (action.bindings[i].effectivePath == newBinding.effectivePath)
                {
                    Debug.Log("Duplicate binding found within composite: " + newBinding.effectivePath);
                    return true;
                }
            }
        }

        return false;
    }
}
