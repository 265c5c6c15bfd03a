/*
 * Shows the current binding of an input action as icon text on a TMP_Text, and hides that text
 * object when nothing matches. Awake subscribes to four static GameInputManager events and
 * OnDestroy removes them. Each event calls UpdateDisplay, except binding changes for other
 * actions. UpdateDisplay calls the virtual GetText, which by default calls GetDisplayString.
 * GetDisplayString reads the manager's active control scheme, player input and current action map.
 * It resolves per-scheme action variants, then walks the action's bindings and keeps those whose
 * device layout is named in the scheme and enabled by the keyboard/mouse or gamepad flag.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;

public class UIDisplayBoundControl : MonoBehaviour
{
    [Header("Input Action Settings")]
    public string actionName;
    /// <summary>
    /// When set, only composite parts with this name (case-insensitive) are shown; when empty,
    /// every matching part is shown.
    /// </summary>
    public string partName;

    [SerializeField]
    private bool forKeyboardMouse = true;

    [SerializeField]
    private bool forGamepad = true;

    /// <summary>
    /// Falls back to the TMP_Text on this GameObject. UpdateDisplay activates or deactivates its
    /// GameObject.
    /// </summary>
    private TMP_Text displayText;

    private void Awake()
    {
        // Subscribing in Awake rather than OnEnable keeps the handlers attached while the object
        // is inactive, so a later event can show the text again.
        GameInputManager.onActiveControlSchemeChanged += ActiveDeviceChanged;
        GameInputManager.onCurrentActionMapChanged += CurrentActionMapChanged;
        GameInputManager.onBindingChanged += BindingChanged;
        GameInputManager.onPlayerInputChanged += PlayerInputChanged;

        if (!displayText)
        {
            displayText = GetComponent<TMP_Text>();
        }
    }

    private void Start()
    {
        UpdateDisplay();
    }

    private void OnDestroy()
    {
        // Static events would otherwise keep invoking handlers on a destroyed component.
        GameInputManager.onActiveControlSchemeChanged -= ActiveDeviceChanged;
        GameInputManager.onCurrentActionMapChanged -= CurrentActionMapChanged;
        GameInputManager.onBindingChanged -= BindingChanged;
        GameInputManager.onPlayerInputChanged -= PlayerInputChanged;
    }

    private void ActiveDeviceChanged(string newDevice)
    {
        UpdateDisplay();
    }

    private void CurrentActionMapChanged(string newActionMap)
    {
        UpdateDisplay();
    }

    private void BindingChanged(string inputActionName)
    {
        if (inputActionName == actionName)
        {
            UpdateDisplay();
        }
    }

    private void PlayerInputChanged(PlayerInput playerInput)
    {
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        var newDisplay = GetText();
        // An empty result hides the text object entirely rather than showing blank text.
        if (!string.IsNullOrEmpty(newDisplay))
        {
            displayText.gameObject.SetActive(true);
            displayText.SetText(newDisplay);
        }
        else
        {
            displayText.gameObject.SetActive(false);
        }
    }

    protected virtual string GetText()
    {
        return GetDisplayString(actionName, partName);
    }

    /// <summary>
    /// Find the display icon for the action input.
    /// </summary>
    protected string GetDisplayString(string actionName, string partName)
    {
        // Stays empty, and so hides the display, when there is no player input or action map, the
        // action is not found, or no binding matches.
        var displayString = string.Empty;
        // Matching uses substring Contains, so a scheme named "Keyboard&Mouse" accepts both
        // "Keyboard" and "Mouse" layouts.
        var deviceLayoutName = GameInputManager.activeControlScheme;
        var playerInput = GameInputManager.playerInput;

        if (playerInput != null && !string.IsNullOrEmpty(GameInputManager.currentActionMap))
        {
            // May be null if the map name is not found. The ?. at FindAction then yields no
            // action.
            var actionMap = playerInput.actions.FindActionMap(GameInputManager.currentActionMap);

            // Allow for multiple control schemes on the action name
            // Using format such as "XboxWin:Take Screenshot | SwitchWin:Static Noise"
            if (actionName.Contains("|"))
            {
                var actionNames = actionName.Split('|');
                foreach (var variantActionName in actionNames)
                {
                    // The scheme is the text before ':'; for "XboxWin:Take Screenshot" it is
                    // "XboxWin".
                    var controlScheme = variantActionName.Substring(0, variantActionName.IndexOf(':')).Trim();
                    if (deviceLayoutName.Contains(controlScheme))
                    {
                        // Assigns the parameter, which shadows the field, so the field keeps the
                        // full variant string and each refresh parses it again. With a scheme
                        // containing "SwitchWin", the example gives "Static Noise".
                        actionName = variantActionName.Substring(variantActionName.IndexOf(':') + 1).Trim();
                        break;
                    }
                }
            }

            var action = actionMap?.FindAction(actionName);
            if (action != null)
            {
                var bindings = action.bindings;
                for (var i = 0; i < bindings.Count; i++)
                {
                    var binding = bindings[i];
                    // A composite header is followed by its part bindings, and the inner loop
                    // consumes those parts using the same index i.
                    if (binding.isComposite)
                    {
                        i++;
                        var foundPart = false;
                        for (; i < bindings.Count; i++)
                        {
                            var nextBinding = bindings[i];
                            if (!nextBinding.isPartOfComposite)
                            {
                                // The first binding that is not a part ends this composite, and i
                                // is left pointing at it.
                                break;
                            }

                            var path = nextBinding.effectivePath;
                            var foundDeviceLayout = InputControlPath.TryGetDeviceLayout(path);
                            if (deviceLayoutName != null && foundDeviceLayout != null
                                && deviceLayoutName.Contains(foundDeviceLayout) && IsForThisDevice(foundDeviceLayout))
                            {
                                if (!string.IsNullOrEmpty(partName)
                                    && !partName.Equals(nextBinding.name, System.StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }

                                // Found a control path for this binding
                                var bindingDisplayString = InputControlPath.ToHumanReadableString(path,
                                    InputControlPath.HumanReadableStringOptions.OmitDevice);
                                if (!string.IsNullOrEmpty(bindingDisplayString))
                                {
                                    var icon = GameInputManager.GetDisplayIcon(foundDeviceLayout, bindingDisplayString);

                                    // Matching parts are joined by spaces, so a four-part
                                    // composite with an empty partName gives four icons in binding
                                    // order.
                                    if (displayString.Length > 0)
                                    {
                                        displayString += " " + icon;
                                    }
                                    else
                                    {
                                        displayString = icon;
                                    }

                                    foundPart = true;
                                }
                            }
                        }

                        // The first composite with any matching part is the result, so the search
                        // stops.
                        if (foundPart)
                        {
                            break;
                        }

                        // Steps back so the outer i++ revisits the binding that ended the parts.
                        // With a header at 0, parts at 1–4 and a plain binding at 5, the inner
                        // loop stops at 5, i becomes 4, and the outer loop then handles 5.
                        i--;
                    }
                    else
                    {
                        var path = binding.effectivePath;
                        var foundDeviceLayout = InputControlPath.TryGetDeviceLayout(path);
                        if (deviceLayoutName != null && foundDeviceLayout != null
                            && deviceLayoutName.Contains(foundDeviceLayout) && IsForThisDevice(foundDeviceLayout))
                        {
                            // Non-composite action, so this is the binding to display
                            var bindingDisplayString = InputControlPath.ToHumanReadableString(path,
                                InputControlPath.HumanReadableStringOptions.OmitDevice);
                            // An empty readable name ends the search with an empty result.
                            if (string.IsNullOrEmpty(bindingDisplayString))
                            {
                                break;
                            }

                            // The first matching plain binding is the whole result.
                            displayString = GameInputManager.GetDisplayIcon(foundDeviceLayout, bindingDisplayString);
                            break;
                        }
                    }
                }
            }
        }

        return displayString;
    }

    private bool IsForThisDevice(string deviceLayout)
    {
        // Only these exact layout names are recognised; any other layout returns false.
        switch (deviceLayout)
        {
            case "Keyboard":
            case "Mouse":
                return forKeyboardMouse;
            case "Gamepad":
                return forGamepad;
        }

        return false;
    }
}
