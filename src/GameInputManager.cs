/*
 * Tracks which PlayerInput is active, which action map and control scheme it uses, and raises
 * delegates when any of these change. Assigning playerInput moves the controlsChanged listener
 * from the old component to the new one, seeds the map and scheme from it, and applies binding
 * overrides saved in PlayerPrefs. SaveBindings writes those overrides back under the same key.
 * GetDisplayIcon turns a binding's display name into either a short text label or a TextMeshPro
 * sprite tag chosen by device layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using System.Text;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine.Events;

//Manages control inputs, mostly focused on switching from Gamepad to Keyboard+Mouse
public static class GameInputManager
{
    //Action maps
    public const string WASD_ACTION_MAP = "Player_StandardControls";
    public const string MOUSE_ACTION_MAP = "Player_Special";
    public const string EDIT_MODE_ACTION_MAP = "Edit_ScreenShot_Mode";
    public const string FISHING_ACTION_MAP = "Fishing_Mode";
    
    //Control scheme
    public const string GAMEPAD_SCHEME = "Gamepad";
    public const string KEYBOARD_SCHEME = "Keyboard&Mouse";
    private const string BindingsKey = "Bindings";

    /// <summary>
    /// There needs to be a playerInput reference, but it doesn't need to actually player as it primarily exists to swap between setting control schemes
    /// </summary>
    private static PlayerInput _playerInput = null;
    
    public static PlayerInput playerInput
    {
        get => _playerInput;
        set
        {
            // Reassigning the same instance returns early, so the listener is not added twice and
            // onPlayerInputChanged does not fire.
            if (value == _playerInput) 
                return;
            //remove old listener
            if (_playerInput)
                _playerInput.controlsChangedEvent.RemoveListener(ControlSchemeChanged);
            
            _playerInput = value;
            
            //add new listener, referring to PlayerInput in Player.cs
            if (_playerInput)
            {
                // The map name is written to the field directly, so onCurrentActionMapChanged does
                // not fire here. The scheme goes through its property and can raise
                // onActiveControlSchemeChanged.
                _currentActionMap = _playerInput.currentActionMap.name;
                _playerInput.controlsChangedEvent.AddListener(ControlSchemeChanged);
                activeControlScheme = _playerInput.currentControlScheme;
                // Saved overrides are applied each time a different PlayerInput is assigned.
                LoadBindings();
            }
            
            // This fires after the swap even when the new value is null, so subscribers must
            // handle null.
            onPlayerInputChanged?.Invoke(_playerInput);
        }
    }

    /// <summary>
    /// This is true only while the Player_Special map is current and the keyboard and mouse scheme
    /// is active. A gamepad on the same map gives false.
    /// </summary>
    public static bool usingMouseScheme => currentActionMap == MOUSE_ACTION_MAP && activeControlScheme == KEYBOARD_SCHEME;

    private static string _activeControlScheme;

    //GAMEPAD OR KEYBOARD+MOUSE
    public static string activeControlScheme
    {
        get => _activeControlScheme;
        set
        {
            // Only a changed name raises the delegate; setting the same string does nothing.
            if (value != _activeControlScheme)
            {
                _activeControlScheme = value;
                onActiveControlSchemeChanged?.Invoke(_activeControlScheme);
            }
        }
    }

    private static string _currentActionMap;

    //Name of the action map
    public static string currentActionMap
    {
        get => _currentActionMap;
        set
        {
            // As with activeControlScheme, only a changed name raises onCurrentActionMapChanged.
            if (value != _currentActionMap)
            {
                _currentActionMap = value;
                onCurrentActionMapChanged?.Invoke(_currentActionMap);
            }
        }
    }

    public static ActiveControlSchemeChangedDelegate onActiveControlSchemeChanged;
    public static CurrentActionMapChangedDelegate onCurrentActionMapChanged;
    public static BindingChangedDelegate onBindingChanged;
    public static PlayerInputChangedDelegate onPlayerInputChanged;

    /// <summary>
    /// The playerInput setter registers this on controlsChangedEvent. It copies the component's
    /// scheme into activeControlScheme, which raises the scheme delegate on a real change.
    /// </summary>
    private static void ControlSchemeChanged(PlayerInput input)
    {
        activeControlScheme = input.currentControlScheme;
    }

    public static void DisableGameInput()
    {
        // The map is found by the cached name, not by PlayerInput.currentActionMap. If no
        // PlayerInput is set or no map has that name, nothing happens.
        playerInput?.actions.FindActionMap(_currentActionMap)?.Disable();
    }

    public static void EnableGameInput()
    {
        playerInput?.actions.FindActionMap(_currentActionMap)?.Enable();
    }

    /// <summary>
    /// Requires playerInput to be assigned. All overrides are stored as one JSON string under the
    /// key that LoadBindings reads.
    /// </summary>
    public static void SaveBindings()
    {
        string cache = _playerInput.actions.SaveBindingOverridesAsJson();
        PlayerPrefs.SetString(BindingsKey, cache);
    }

    private static void LoadBindings()
    {
        if (!_playerInput) return;

        // A missing or empty stored value leaves the asset's default bindings as they are.
        string ovr = PlayerPrefs.GetString(BindingsKey, string.Empty);
        if (!string.IsNullOrEmpty(ovr))
            _playerInput.actions.LoadBindingOverridesFromJson(ovr);
    }

    public static void BindingChanged(InputAction inputAction)
    {
       // Subscribers receive only the action's name, not the action itself.
       onBindingChanged?.Invoke(inputAction.name);
    }

    public  static void UpdateCurrentActionMap()
    {
        // Requires playerInput to be set. Going through the property means
        // onCurrentActionMapChanged fires only if the map name differs.
        currentActionMap = playerInput.currentActionMap.name;
    }
    

    /// <summary>
    /// deviceLayout picks the sprite asset and binding is the control's display name. Lookup order
    /// is nameRemap, then buttonRemap, else the name unchanged. For example, ("Keyboard", "Up
    /// Arrow") is not in nameRemap but is in buttonRemap as ArrowUp, so it returns a sprite tag for
    /// ArrowUp from "Camera Controls UI".
    /// </summary>
    public static string GetDisplayIcon(string deviceLayout, string binding)
    {
        string icon = null;
        switch (deviceLayout)
        {
            case "Keyboard":
                // Arrow keys draw from a separate sprite asset from the other keys.
                if (binding == "Left Arrow" || binding == "Right Arrow" || binding == "Up Arrow" || binding == "Down Arrow")
                {
                    icon = "Camera Controls UI";
                }
                else
                {
                    icon = "KeyBoard";
                }
                break;
            case "Mouse":
                icon = "Mouse";
                break;
            case "Gamepad":
                // The gamepad sprite set depends on the name of the currently active gamepad. With
                // no gamepad or an empty name, icon stays null.
                string gamepadName = Gamepad.current?.name;
                
                if (!string.IsNullOrEmpty(gamepadName))
                {
                    //Check name of device and upload desired prompt
                    if (gamepadName.Contains("DualShock"))
                    {
                        icon = "DualShock4";
                    }
                    else if (gamepadName.Contains("Switch"))
                    {
                        icon = "Joy-Con";
                    }
                    else //Generic Handheld
                    {
                        // Any other named gamepad uses the Xbox sprite set.
                        icon = "Xbox";
                    }
                }
                break;
        }

        string readableBindedName;
        // nameRemap is checked first, so a name present in both tables, such as "Left Button",
        // yields the text label LMB.
        if (nameRemap.TryGetValue(binding, out readableBindedName)) //Ex. We should be showing a different name here.
        {
            return readableBindedName;
        }
        else if (buttonRemap.TryGetValue(binding, out string controlName))
        {
            //add <voffset=-0.25em><size=150%> to the start and </size></voffset> to the end to center prompts.
            return $"<voffset=-0.25em><size=150%><sprite=\"{icon}\" name=\"{controlName}\" tint=1></size></voffset>";
        }

        // Names in neither table, such as letter keys, are returned as they are.
        return binding;
        
    }
    
    /// <summary>
    /// Maps display names to short text labels, which are shown instead of a sprite.
    /// </summary>
    private static Dictionary<string, string> nameRemap = new Dictionary<string, string>()
    {
        {"Left Shift", "LShift"},
        {"Right Shift", "RShift"},
        {"Left Alt", "LAlt"},
        {"Right Alt", "RAlt"},
        {"Left Ctrl", "LCtrl"},
        {"Right Ctrl", "RCtrl"},
        {"Left Stick", "LS"},
        {"Left Stick/Up", "LS Up"},
        {"Left Stick/Right", "LS Right"},
        {"Left Stick/Down", "LS Down"},
        {"Left Stick/Left", "LS Left"},
        {"Right Stick", "RS"},
        {"Right Stick/Up", "RS Up"},
        {"Right Stick/Right", "RS Right"},
        {"Right Stick/Down", "RS Down"},
        {"Right Stick/Left", "RS Left"},
        {"Left Shoulder", "LB"},
        {"Right Shoulder", "RB"},
        {"Left Trigger", "LT"},
        {"leftTriggerButton", "LT"}, //special oddity
        {"Right Trigger", "RT"},
        {"rightTriggerButton", "RT"},
        {"Left Stick Press", "LS Press"},
        {"Right Stick Press", "RS Press"},
        {"Left Button", "LMB"},
        {"Right Button", "RMB"},
        {"Middle Button", "MMB"},
        {"Scroll/Y", "Wheel"},
        
    };
   /// <summary>
   /// Maps display names to sprite names inside the sprite asset chosen by icon.
   /// </summary>
   private static Dictionary<string, string> buttonRemap = new Dictionary<string, string>()
    {
        //Button Remap
        //Gamepad
        {"Button South", "Button-South"},
        {"Button East", "Button-East"},
        {"Button West", "Button-West"},
        {"Button North", "Button-North"},
        {"Start", "Start"},
        {"Select", "Select"},
        {"D-Pad", "DPad"},
        {"D-Pad/Up", "DPad-Up"},
        {"D-Pad/Right", "DPad-Right"},
        {"D-Pad/Down", "DPad-Down"},
        {"D-Pad/Left", "DPad-Left"},
        {"Left Stick", "Stick-L"},
        {"Left Stick/Up", "Stick-L-Up"},
        {"Left Stick/Right", "Stick-L-Right"},
        {"Left Stick/Down", "Stick-L-Down"},
        {"Left Stick/Left", "Stick-L-Left"},
        {"Right Stick", "Stick-R"},
        {"Right Stick/Up", "Stick-R-Up"},
        {"Right Stick/Right", "Stick-R-Right"},
        {"Right Stick/Down", "Stick-R-Down"},
        {"Right Stick/Left", "Stick-R-Left"},
        {"Left Shoulder", "Shoulder-Left"},
        {"Right Shoulder", "Shoulder-Right"},
        {"Left Trigger", "Trigger-Left"},
        {"leftTriggerButton", "Trigger-Left"}, //special oddity, this should never come up because it is my guess a bug in Unity.
        {"Right Trigger", "Trigger-Right"},
        {"rightTriggerButton", "Trigger-Right"},
        {"Left Stick Press", "Stick-L-Press"},
        {"Right Stick Press", "Stick-R-Press"},
        //Mouse
        {"Left Button", "LeftClick"},
        {"Right Button", "RightClick"},
        {"Middle Button", "MiddleClick"},
        {"Scroll/Y", "WheelMove"},
        //Keyboard
        //Arrow Keys
        {"Left Arrow", "ArrowLeft"},
        {"Right Arrow", "ArrowRight"},
        {"Up Arrow", "ArrowUp"},
        {"Down Arrow", "ArrowDown"}
    };
}
