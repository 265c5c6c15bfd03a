// Stand-in for the Unity Input System package (UnityEngine.InputSystem): InputActionMap.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>A named set of actions, enabled and disabled together.</summary>
    public sealed class InputActionMap
    {
        internal readonly List<InputAction> actionList = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public string name { get; }

        public Guid id { get; } = Guid.NewGuid();

        public InputActionAsset asset { get; internal set; }

        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(actionList.ToArray());

        /// <summary>The bindings of every action of the map, action by action.</summary>
        public ReadOnlyArray<InputBinding> bindings
        {
            get
            {
                List<InputBinding> all = new List<InputBinding>();
                foreach (InputAction action in actionList)
                {
                    all.AddRange(action.bindingList);
                }
                return new ReadOnlyArray<InputBinding>(all.ToArray());
            }
        }

        public bool enabled => actionList.Exists(action => action.enabled);

        /// <summary>Raised for every started / performed / canceled of the map's actions.</summary>
        public event Action<InputAction.CallbackContext> actionTriggered;

        public void Enable()
        {
            foreach (InputAction action in actionList)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in actionList)
            {
                action.Disable();
            }
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            foreach (InputAction action in actionList)
            {
                if (InputActionAsset.Matches(action.name, action.id, actionNameOrId))
                {
                    return action;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'", nameof(actionNameOrId));
            }
            return null;
        }

        internal void OnActionTriggered(InputAction.CallbackContext context)
        {
            InputSystem.Notify(actionTriggered, context);
            asset?.OnActionTriggered(context);
        }
    }
}
