// Stand-in for the Unity Input System package (UnityEngine.InputSystem): building action maps, actions and bindings in code.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.InputSystem
{
    /// <summary>Adds maps, actions and bindings, and finds composite parts, as Unity's setup API does.</summary>
    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            return asset.AddActionMap(new InputActionMap(name));
        }

        public static InputActionMap AddActionMap(this InputActionAsset asset, InputActionMap map)
        {
            map.asset = asset;
            asset.mapList.Add(map);
            return map;
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = InputActionType.Value, string binding = null, string interactions = null, string processors = null, string groups = null)
        {
            InputAction action = new InputAction(name, type) { actionMap = map };
            map.actionList.Add(action);
            if (binding != null)
            {
                action.AddBinding(binding, interactions, processors, groups);
            }
            // The new action is switched on to match an enabled map. Unity instead throws when an
            // action is added to an enabled map, and also throws on a duplicate action name, which
            // is not checked here.
            if (map.enabled)
            {
                action.Enable();
            }
            return action;
        }

        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null, string processors = null, string groups = null)
        {
            // Interactions and processors are accepted but never stored on the binding, unlike
            // Unity.
            return new BindingSyntax(action, Add(action, new InputBinding { path = path, groups = groups }));
        }

        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite, string interactions = null, string processors = null)
        {
            // The interactions and processors arguments are dropped here as well, so the composite
            // keeps only its name and composite type.
            int index = Add(action, new InputBinding { path = composite, name = composite, isComposite = true });
            return new CompositeSyntax(action, index);
        }

        /// <summary>Finds the composite binding of that name (or composite type).</summary>
        public static BindingSyntax ChangeCompositeBinding(this InputAction action, string compositeName)
        {
            for (int i = 0; i < action.bindingList.Count; i++)
            {
                InputBinding binding = action.bindingList[i];
                if (binding.isComposite
                    && (string.Equals(binding.name, compositeName, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(binding.path, compositeName, StringComparison.OrdinalIgnoreCase)))
                {
                    return new BindingSyntax(action, i);
                }
            }
            return new BindingSyntax(action, -1);
        }

        private static int Add(InputAction action, InputBinding binding)
        {
            int index = action.bindingList.Count;
            binding.action = action.name;
            string key = action.actionMap?.name + "/" + action.name + "/" + index;
            // The id is an MD5 hash of map name, action name and binding index (e.g.
            // "Player/Jump/0" for the first binding of Jump in Player). So the same setup gives
            // the same ids on every run, where Unity gives each new binding a random id.
            binding.id = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(key)));
            action.bindingList.Add(binding);
            return index;
        }

        /// <summary>One binding of an action, by its index in the action's bindings.</summary>
        public struct BindingSyntax
        {
            private readonly InputAction action;

            internal BindingSyntax(InputAction action, int bindingIndex)
            {
                this.action = action;
                this.bindingIndex = bindingIndex;
            }

            public int bindingIndex { get; }

            public bool valid => action != null && bindingIndex >= 0;

            public InputBinding binding => action.bindingList[bindingIndex];

            /// <summary>The next part of this composite with the given part name.</summary>
            public BindingSyntax NextPartBinding(string partName)
            {
                if (valid)
                {
                    for (int i = bindingIndex + 1; i < action.bindingList.Count && action.bindingList[i].isPartOfComposite; i++)
                    {
                        if (string.Equals(action.bindingList[i].name, partName, StringComparison.OrdinalIgnoreCase))
                        {
                            return new BindingSyntax(action, i);
                        }
                    }
                }
                return new BindingSyntax(action, -1);
            }
        }

        /// <summary>A composite binding being given its parts.</summary>
        public struct CompositeSyntax
        {
            private readonly InputAction action;

            internal CompositeSyntax(InputAction action, int bindingIndex)
            {
                this.action = action;
                this.bindingIndex = bindingIndex;
            }

            public int bindingIndex { get; }

            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null)
            {
                // The processors argument is ignored for composite parts, unlike Unity.
                Add(action, new InputBinding { name = name, path = binding, groups = groups, isPartOfComposite = true });
                return this;
            }
        }
    }
}
