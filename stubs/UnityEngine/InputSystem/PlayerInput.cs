// Stand-in for the Unity Input System package (UnityEngine.InputSystem): PlayerInput, which hands the actions of its asset to the game.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>How PlayerInput tells the game about actions and control changes.</summary>
    public enum PlayerNotifications
    {
        SendMessages,
        BroadcastMessages,
        InvokeUnityEvents,
        InvokeCSharpEvents
    }

    /// <summary>
    /// One player's input: while enabled it keeps one action map of its asset active and passes
    /// every action of the asset to the game by its notificationBehavior — "On" + action name
    /// messages with an InputValue (performed, and canceled for value actions), the matching
    /// ActionEvent, or onActionTriggered. The control scheme changes by SwitchCurrentControlScheme.
    /// </summary>
    public class PlayerInput : MonoBehaviour
    {
        /// <summary>The event of one action, found by the action's id.</summary>
        [Serializable]
        public class ActionEvent : UnityEvent<InputAction.CallbackContext>
        {
            [SerializeField] private string m_ActionId;
            [SerializeField] private string m_ActionName;

            public ActionEvent()
            {
            }

            public ActionEvent(InputAction action)
            {
                m_ActionId = action.id.ToString();
                m_ActionName = action.actionMap?.name + "/" + action.name;
            }

            public ActionEvent(Guid actionGUID, string name = null)
            {
                m_ActionId = actionGUID.ToString();
                m_ActionName = name;
            }

            public string actionId => m_ActionId;

            public string actionName => m_ActionName;

            internal bool IsFor(InputAction action)
            {
                if (Guid.TryParse(m_ActionId, out Guid id))
                {
                    return id == action.id;
                }
                return m_ActionName == action.name || m_ActionName == action.actionMap?.name + "/" + action.name;
            }
        }

        /// <summary>The event raised when the control scheme changes.</summary>
        [Serializable]
        public class ControlsChangedEvent : UnityEvent<PlayerInput>
        {
        }

        [SerializeField] private InputActionAsset m_Actions;
        [SerializeField] private PlayerNotifications m_NotificationBehavior;
        [SerializeField] private ActionEvent[] m_ActionEvents = new ActionEvent[0];
        [SerializeField] private ControlsChangedEvent m_ControlsChangedEvent = new ControlsChangedEvent();

        private InputActionMap m_CurrentActionMap;
        private InputActionAsset hookedAsset;
        private InputUser m_User;
        private bool active;

        public event Action<InputAction.CallbackContext> onActionTriggered;

        public event Action<PlayerInput> onControlsChanged;

        public InputActionAsset actions
        {
            get => m_Actions;
            set
            {
                bool wasActive = active;
                if (wasActive)
                {
                    OnDisable();
                }
                m_Actions = value;
                m_CurrentActionMap = null;
                if (wasActive)
                {
                    OnEnable();
                }
            }
        }

        public PlayerNotifications notificationBehavior
        {
            get => m_NotificationBehavior;
            set => m_NotificationBehavior = value;
        }

        public ReadOnlyArray<ActionEvent> actionEvents
        {
            get => new ReadOnlyArray<ActionEvent>(m_ActionEvents);
            set => m_ActionEvents = CopyOf(value);
        }

        public ControlsChangedEvent controlsChangedEvent => m_ControlsChangedEvent;

        /// <summary>The map made active when the component is enabled.</summary>
        public string defaultActionMap { get; set; }

        /// <summary>The control scheme in use when the component is enabled.</summary>
        public string defaultControlScheme { get; set; }

        public string currentControlScheme { get; private set; }

        /// <summary>Setting it disables the old map and enables the new one.</summary>
        public InputActionMap currentActionMap
        {
            get => m_CurrentActionMap;
            set
            {
                InputActionMap old = m_CurrentActionMap;
                m_CurrentActionMap = null;
                old?.Disable();
                m_CurrentActionMap = value;
                m_CurrentActionMap?.Enable();
            }
        }

        public InputUser user
        {
            get
            {
                if (!m_User.valid)
                {
                    m_User = InputUser.Create();
                }
                return m_User;
            }
        }

        public void SwitchCurrentActionMap(string mapNameOrId)
        {
            InputActionMap map = m_Actions?.FindActionMap(mapNameOrId);
            if (map == null)
            {
                Debug.LogError($"Cannot find action map '{mapNameOrId}'");
                return;
            }
            currentActionMap = map;
        }

        public void ActivateInput()
        {
            if (m_CurrentActionMap == null && !string.IsNullOrEmpty(defaultActionMap))
            {
                SwitchCurrentActionMap(defaultActionMap);
            }
            else
            {
                m_CurrentActionMap?.Enable();
            }
        }

        public void DeactivateInput()
        {
            m_CurrentActionMap?.Disable();
        }

        /// <summary>Makes the scheme current (with the devices given) and tells the game if it changed.</summary>
        public bool SwitchCurrentControlScheme(string controlScheme, params InputDevice[] devices)
        {
            foreach (InputDevice device in devices)
            {
                // Devices paired earlier stay paired here; Unity unpairs the user's current
                // devices before pairing the new ones.
                m_User = InputUser.PerformPairingWithDevice(device, user);
            }
            if (controlScheme != currentControlScheme)
            {
                currentControlScheme = controlScheme;
                NotifyControlsChanged();
            }
            // Returns true for any scheme name and devices; Unity checks the scheme against the
            // asset and the devices against the scheme, and returns false when they do not fit.
            return true;
        }

        private void OnEnable()
        {
            active = true;
            // Only the scheme name is copied here, and no devices are paired for it; Unity also
            // pairs the devices that match the default scheme.
            if (currentControlScheme == null && !string.IsNullOrEmpty(defaultControlScheme))
            {
                currentControlScheme = defaultControlScheme;
            }
            if (m_Actions != null)
            {
                hookedAsset = m_Actions;
                hookedAsset.actionTriggered += OnActionTriggered;
                ActivateInput();
            }
        }

        private void OnDisable()
        {
            active = false;
            DeactivateInput();
            if (hookedAsset != null)
            {
                hookedAsset.actionTriggered -= OnActionTriggered;
                hookedAsset = null;
            }
        }

        private void OnActionTriggered(InputAction.CallbackContext context)
        {
            switch (m_NotificationBehavior)
            {
                case PlayerNotifications.SendMessages:
                case PlayerNotifications.BroadcastMessages:
                    if (context.performed || (context.canceled && context.action.type != InputActionType.Button))
                    {
                        Send("On" + MessageName(context.action.name), new InputValue { context = context });
                    }
                    break;
                case PlayerNotifications.InvokeUnityEvents:
                    foreach (ActionEvent actionEvent in m_ActionEvents)
                    {
                        if (actionEvent != null && actionEvent.IsFor(context.action))
                        {
                            actionEvent.Invoke(context);
                        }
                    }
                    break;
                case PlayerNotifications.InvokeCSharpEvents:
                    onActionTriggered?.Invoke(context);
                    break;
            }
        }

        private void NotifyControlsChanged()
        {
            switch (m_NotificationBehavior)
            {
                case PlayerNotifications.SendMessages:
                case PlayerNotifications.BroadcastMessages:
                    Send("OnControlsChanged", this);
                    break;
                case PlayerNotifications.InvokeUnityEvents:
                    m_ControlsChangedEvent.Invoke(this);
                    break;
                case PlayerNotifications.InvokeCSharpEvents:
                    onControlsChanged?.Invoke(this);
                    break;
            }
        }

        private void Send(string message, object argument)
        {
            if (m_NotificationBehavior == PlayerNotifications.SendMessages)
            {
                gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                gameObject.BroadcastMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        private static string MessageName(string actionName)
        {
            StringBuilder name = new StringBuilder();
            foreach (string word in actionName.Split(' ', '-', '_', '/'))
            {
                if (word.Length > 0)
                {
                    name.Append(char.ToUpperInvariant(word[0])).Append(word.Substring(1));
                }
            }
            return name.ToString();
        }

        private static ActionEvent[] CopyOf(ReadOnlyArray<ActionEvent> events)
        {
            ActionEvent[] copy = new ActionEvent[events.Count];
            for (int i = 0; i < copy.Length; i++)
            {
                copy[i] = events[i];
            }
            return copy;
        }
    }
}
