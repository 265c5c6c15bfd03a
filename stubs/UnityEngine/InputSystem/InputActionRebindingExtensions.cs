// Stand-in for the Unity Input System package (UnityEngine.InputSystem): binding overrides, their JSON, and interactive rebinding.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>Overrides of binding paths, saved and loaded as JSON, and the interactive rebind the settings UI runs.</summary>
    public static class InputActionRebindingExtensions
    {
        /// <summary>Gives the binding the override of <paramref name="bindingOverride"/> (none if it has none).</summary>
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, InputBinding bindingOverride)
        {
            // Only the override path is copied; Unity's overload also copies the override
            // interactions and processors of the given binding.
            SetOverride(action, bindingIndex, bindingOverride.overridePath);
        }

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            SetOverride(action, bindingIndex, path);
        }

        /// <summary>Overrides every binding of the action in <paramref name="group"/> (and of <paramref name="path"/>, if given).</summary>
        public static void ApplyBindingOverride(this InputAction action, string newPath, string group = null, string path = null)
        {
            for (int i = 0; i < action.bindingList.Count; i++)
            {
                InputBinding binding = action.bindingList[i];
                bool inGroup = group == null || (binding.groups != null && Array.IndexOf(binding.groups.Split(';'), group) >= 0);
                if (inGroup && (path == null || binding.path == path))
                {
                    SetOverride(action, i, newPath);
                }
            }
        }

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex)
        {
            SetOverride(action, bindingIndex, null);
        }

        /// <summary>The overrides of the asset, as {"bindings":[{"action","id","path"}...]}.</summary>
        public static string SaveBindingOverridesAsJson(this InputActionAsset asset)
        {
            List<OverrideJson> overrides = new List<OverrideJson>();
            foreach (InputActionMap map in asset.mapList)
            {
                foreach (InputAction action in map.actionList)
                {
                    foreach (InputBinding binding in action.bindingList)
                    {
                        if (binding.overridePath != null)
                        {
                            // Entries carry only action, id and path; Unity's saved overrides also
                            // hold interactions and processors.
                            overrides.Add(new OverrideJson { action = map.name + "/" + action.name, id = binding.id.ToString(), path = binding.overridePath });
                        }
                    }
                }
            }
            return JsonSerializer.Serialize(new OverridesJson { bindings = overrides }, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        /// <summary>Applies overrides saved by SaveBindingOverridesAsJson, matched by binding id.</summary>
        public static void LoadBindingOverridesFromJson(this InputActionAsset asset, string json, bool removeExisting = true)
        {
            OverridesJson saved = JsonSerializer.Deserialize<OverridesJson>(json);
            foreach (InputActionMap map in asset.mapList)
            {
                foreach (InputAction action in map.actionList)
                {
                    for (int i = 0; i < action.bindingList.Count; i++)
                    {
                        OverrideJson entry = saved.bindings?.Find(o => Guid.TryParse(o.id, out Guid id) && id == action.bindingList[i].id);
                        if (entry != null)
                        {
                            SetOverride(action, i, entry.path);
                        }
                        else if (removeExisting)
                        {
                            SetOverride(action, i, null);
                        }
                    }
                }
            }
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            RebindingOperation operation = new RebindingOperation(action);
            if (bindingIndex >= 0)
            {
                operation.WithTargetBinding(bindingIndex);
            }
            return operation;
        }

        private static void SetOverride(InputAction action, int bindingIndex, string overridePath)
        {
            if (bindingIndex < 0 || bindingIndex >= action.bindingList.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(bindingIndex));
            }
            InputBinding binding = action.bindingList[bindingIndex];
            binding.overridePath = overridePath;
            action.bindingList[bindingIndex] = binding;
        }

        private sealed class OverridesJson
        {
            public List<OverrideJson> bindings { get; set; }
        }

        private sealed class OverrideJson
        {
            public string action { get; set; }

            public string id { get; set; }

            public string path { get; set; }
        }

        /// <summary>
        /// An interactive rebind of one binding. Start waits for a control; the host or a test gives
        /// it one with <see cref="Complete"/> (the operations waiting are in <see cref="running"/>).
        /// </summary>
        public sealed class RebindingOperation : IDisposable
        {
            private static readonly List<RebindingOperation> runningList = new List<RebindingOperation>();

            private readonly List<string> excludedPaths = new List<string>();
            private readonly List<InputControl> candidateList = new List<InputControl>();
            private string cancelPath = "<Keyboard>/escape";
            private int targetBinding = -1;
            private Action<RebindingOperation> onComplete;
            private Action<RebindingOperation> onCancel;

            static RebindingOperation()
            {
                Engine.RegisterReset(() => runningList.Clear());
            }

            internal RebindingOperation(InputAction action)
            {
                this.action = action;
            }

            /// <summary>Stand-in: the operations started and not yet completed or canceled.</summary>
            public static IReadOnlyList<RebindingOperation> running => runningList.ToArray();

            public InputAction action { get; }

            public bool started { get; private set; }

            public bool completed { get; private set; }

            public bool canceled { get; private set; }

            public InputControl selectedControl { get; private set; }

            public ReadOnlyArray<InputControl> candidates => new ReadOnlyArray<InputControl>(candidateList.ToArray());

            public RebindingOperation WithTargetBinding(int bindingIndex)
            {
                targetBinding = bindingIndex;
                return this;
            }

            public RebindingOperation WithCancelingThrough(string binding)
            {
                cancelPath = binding;
                return this;
            }

            public RebindingOperation WithControlsExcluding(string path)
            {
                excludedPaths.Add(path);
                return this;
            }

            public RebindingOperation OnMatchWaitForAnother(float seconds)
            {
                // The wait time is ignored and the operation returns at once, whereas Unity keeps
                // waiting that many seconds after a match for a better control before it
                // completes.
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                onComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                onCancel = callback;
                return this;
            }

            /// <summary>Starts waiting for a control; the action must be disabled, as in Unity.</summary>
            public RebindingOperation Start()
            {
                if (action.enabled)
                {
                    throw new InvalidOperationException($"Cannot rebind action '{action.name}' while it is enabled");
                }
                started = true;
                runningList.Add(this);
                return this;
            }

            /// <summary>
            /// Stand-in: the player actuated the control at <paramref name="controlPath"/> (e.g.
            /// "&lt;Keyboard&gt;/k"). Excluded controls are ignored, the canceling control cancels;
            /// any other becomes the override of the target binding and OnComplete runs.
            /// </summary>
            public void Complete(string controlPath)
            {
                if (!runningList.Contains(this))
                {
                    return;
                }
                string layoutPath = ToLayoutPath(controlPath);
                foreach (string excluded in excludedPaths)
                {
                    if (string.Equals(ToLayoutPath(excluded), layoutPath, StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }
                }
                if (!string.IsNullOrEmpty(cancelPath) && string.Equals(ToLayoutPath(cancelPath), layoutPath, StringComparison.OrdinalIgnoreCase))
                {
                    Cancel();
                    return;
                }
                int close = layoutPath.IndexOf('>');
                string devicePath = "/" + layoutPath.Substring(1, close - 1) + layoutPath.Substring(close + 1);
                InputControl control = new InputControl(layoutPath.Substring(layoutPath.LastIndexOf('/') + 1), devicePath);
                candidateList.Add(control);
                selectedControl = control;
                action.ApplyBindingOverride(Math.Max(targetBinding, 0), layoutPath);
                completed = true;
                runningList.Remove(this);
                onComplete?.Invoke(this);
            }

            public void Cancel()
            {
                if (!runningList.Remove(this))
                {
                    return;
                }
                canceled = true;
                onCancel?.Invoke(this);
            }

            public void Dispose()
            {
                runningList.Remove(this);
            }

            private static string ToLayoutPath(string path)
            {
                if (path.StartsWith("/"))
                {
                    int slash = path.IndexOf('/', 1);
                    return slash < 0 ? "<" + path.Substring(1) + ">" : "<" + path.Substring(1, slash - 1) + ">" + path.Substring(slash);
                }
                return path;
            }
        }
    }
}
