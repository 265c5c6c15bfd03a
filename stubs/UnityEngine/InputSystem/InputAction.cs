// Stand-in for the Unity Input System package (UnityEngine.InputSystem): InputAction and its CallbackContext.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// An action with its bindings. Nothing reads real devices: the host or a test calls
    /// <see cref="Raise"/> with the value the bound control would give, which runs started /
    /// performed / canceled as Unity would for that value.
    /// </summary>
    public sealed class InputAction
    {
        internal readonly List<InputBinding> bindingList = new List<InputBinding>();
        private object currentValue;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null)
            {
                this.AddBinding(binding);
            }
        }

        public string name { get; }

        public InputActionType type { get; }

        public Guid id { get; } = Guid.NewGuid();

        public InputActionMap actionMap { get; internal set; }

        public bool enabled { get; private set; }

        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(bindingList.ToArray());

        public event Action<CallbackContext> started;

        public event Action<CallbackContext> performed;

        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (!enabled)
            {
                enabled = true;
                phase = InputActionPhase.Waiting;
            }
        }

        /// <summary>Disables the action; an action in progress is canceled first, as in Unity.</summary>
        public void Disable()
        {
            if (!enabled)
            {
                return;
            }
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed)
            {
                currentValue = null;
                Run(InputActionPhase.Canceled, canceled);
            }
            enabled = false;
            phase = InputActionPhase.Disabled;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return Convert<TValue>(currentValue);
        }

        public object ReadValueAsObject()
        {
            return currentValue;
        }

        /// <summary>
        /// Stand-in: the bound control now gives <paramref name="value"/> (bool, float, Vector2...).
        /// Does nothing while the action is disabled. A button is pressed from 0.5 up: the press
        /// runs started then performed and the release runs canceled. A value action runs started
        /// and performed on its first non-zero value, performed on each further one and canceled when
        /// it goes back to zero. A pass-through action runs performed every time.
        /// </summary>
        public void Raise(object value)
        {
            if (!enabled)
            {
                return;
            }
            currentValue = value;
            float magnitude = Magnitude(value);
            bool inProgress = phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
            bool actuated = type == InputActionType.Button ? magnitude >= 0.5f : magnitude > 0f;
            if (type == InputActionType.PassThrough)
            {
                Run(InputActionPhase.Performed, performed);
            }
            else if (actuated && !inProgress)
            {
                Run(InputActionPhase.Started, started);
                if (phase == InputActionPhase.Started)
                {
                    Run(InputActionPhase.Performed, performed);
                }
            }
            else if (actuated && type == InputActionType.Value)
            {
                Run(InputActionPhase.Performed, performed);
            }
            else if (!actuated && inProgress)
            {
                Run(InputActionPhase.Canceled, canceled);
                if (phase == InputActionPhase.Canceled)
                {
                    phase = InputActionPhase.Waiting;
                }
            }
        }

        internal bool ReadValueAsButton()
        {
            return Magnitude(currentValue) >= 0.5f;
        }

        private void Run(InputActionPhase newPhase, Action<CallbackContext> callbacks)
        {
            phase = newPhase;
            CallbackContext context = new CallbackContext(this);
            InputSystem.Notify(callbacks, context);
            actionMap?.OnActionTriggered(context);
        }

        private static float Magnitude(object value)
        {
            switch (value)
            {
                case null:
                    return 0f;
                case bool b:
                    return b ? 1f : 0f;
                case Vector2 v2:
                    return v2.magnitude;
                case Vector3 v3:
                    return v3.magnitude;
                case IConvertible number:
                    return Math.Abs(System.Convert.ToSingle(number));
                default:
                    return 1f;
            }
        }

        internal static TValue Convert<TValue>(object value) where TValue : struct
        {
            if (value is TValue typed)
            {
                return typed;
            }
            if (value == null)
            {
                return default;
            }
            if (value is bool b)
            {
                value = b ? 1f : 0f;
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(TValue)))
            {
                return (TValue)System.Convert.ChangeType(value, typeof(TValue));
            }
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from a value of type '{value.GetType().Name}'");
        }

        /// <summary>What an action callback receives; it reads the action's current phase and value.</summary>
        public struct CallbackContext
        {
            private readonly InputAction m_Action;

            internal CallbackContext(InputAction action)
            {
                m_Action = action;
            }

            public InputAction action => m_Action;

            public InputActionPhase phase => m_Action?.phase ?? InputActionPhase.Disabled;

            public bool started => phase == InputActionPhase.Started;

            public bool performed => phase == InputActionPhase.Performed;

            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return m_Action == null ? default : m_Action.ReadValue<TValue>();
            }

            public bool ReadValueAsButton()
            {
                return m_Action != null && m_Action.ReadValueAsButton();
            }

            public object ReadValueAsObject()
            {
                return m_Action?.ReadValueAsObject();
            }
        }
    }
}
