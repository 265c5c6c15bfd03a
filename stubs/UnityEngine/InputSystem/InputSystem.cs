// Stand-in for the Unity Input System package (UnityEngine.InputSystem): InputSystem, the device list and the update.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// The connected devices (a native mouse from the start, as on a desktop) and the input update,
    /// <see cref="Update"/>, run once a frame before the game's Update, as Unity does.
    /// </summary>
    public static class InputSystem
    {
        private static readonly List<InputDevice> deviceList = new List<InputDevice>();

        static InputSystem()
        {
            Engine.RegisterReset(ResetState);
            ResetState();
        }

        public static event Action onAfterUpdate;

        /// <summary>How many input updates have run.</summary>
        internal static int updateCount { get; private set; }

        public static ReadOnlyArray<InputDevice> devices => new ReadOnlyArray<InputDevice>(deviceList.ToArray());

        /// <summary>Adds a device of the named layout: any layout naming a mouse or a gamepad.</summary>
        public static InputDevice AddDevice(string layout, string name = null)
        {
            InputDevice device;
            if (layout.Contains("Mouse"))
            {
                device = new Mouse();
            }
            else if (layout.Contains("Gamepad"))
            {
                device = new Gamepad();
            }
            else
            {
                throw new ArgumentException($"Cannot find layout '{layout}'", nameof(layout));
            }
            device.name = name ?? layout;
            AddDevice(device);
            return device;
        }

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            TDevice device = new TDevice();
            if (name != null)
            {
                device.name = name;
            }
            AddDevice(device);
            return device;
        }

        public static void AddDevice(InputDevice device)
        {
            if (device.added)
            {
                return;
            }
            deviceList.Add(device);
            device.added = true;
            device.MakeCurrent();
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (deviceList.Remove(device))
            {
                device.added = false;
                device.OnRemoved();
            }
        }

        /// <summary>One input update: the state changes since the last one now count as this frame's; raises onAfterUpdate (a handler that throws is logged, as in Unity).</summary>
        public static void Update()
        {
            updateCount++;
            foreach (Action handler in onAfterUpdate?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Calls each action callback in turn; one that throws is logged and the others still run, as in Unity.</summary>
        internal static void Notify(Action<InputAction.CallbackContext> callbacks, InputAction.CallbackContext context)
        {
            foreach (Action<InputAction.CallbackContext> callback in callbacks?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    callback(context);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void EnsureStarted()
        {
        }

        private static void ResetState()
        {
            foreach (InputDevice device in deviceList.ToArray())
            {
                RemoveDevice(device);
            }
            onAfterUpdate = null;
            updateCount = 0;
            Mouse mouse = new Mouse { native = true };
            AddDevice(mouse);
        }
    }
}
