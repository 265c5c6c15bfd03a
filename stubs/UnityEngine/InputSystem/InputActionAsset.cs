// Stand-in for the Unity Input System package (UnityEngine.InputSystem): InputActionAsset.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>The game's action maps (built by the host with AddActionMap / AddAction / AddBinding).</summary>
    public class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> mapList = new List<InputActionMap>();

        internal event Action<InputAction.CallbackContext> actionTriggered;

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(mapList.ToArray());

        public bool enabled => mapList.Exists(map => map.enabled);

        public void Enable()
        {
            foreach (InputActionMap map in mapList)
            {
                map.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputActionMap map in mapList)
            {
                map.Disable();
            }
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (InputActionMap map in mapList)
            {
                if (Matches(map.name, map.id, nameOrId))
                {
                    return map;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action map '{nameOrId}' in asset '{name}'", nameof(nameOrId));
            }
            return null;
        }

        /// <summary>Finds "Map/Action", or the first action of that name or id in any map.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // A null name throws NullReferenceException in this stub. Unity throws
            // ArgumentNullException.
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0)
            {
                InputAction action = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
                if (action != null)
                {
                    return action;
                }
            }
            else
            {
                foreach (InputActionMap map in mapList)
                {
                    InputAction action = map.FindAction(actionNameOrId);
                    if (action != null)
                    {
                        return action;
                    }
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in asset '{name}'", nameof(actionNameOrId));
            }
            return null;
        }

        internal void OnActionTriggered(InputAction.CallbackContext context)
        {
            InputSystem.Notify(actionTriggered, context);
        }

        internal static bool Matches(string name, Guid id, string nameOrId)
        {
            if (string.Equals(name, nameOrId, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return Guid.TryParse(nameOrId, out Guid parsed) && parsed == id;
        }
    }
}
