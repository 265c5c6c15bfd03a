// Stand-in for the Unity Input System package (UnityEngine.InputSystem.Users): InputUser and device pairing.
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.Users
{
    /// <summary>A player of the game and the devices paired to it.</summary>
    public struct InputUser
    {
        private readonly List<InputDevice> devices;

        private InputUser(List<InputDevice> devices)
        {
            this.devices = devices;
        }

        public bool valid => devices != null;

        public ReadOnlyArray<InputDevice> pairedDevices => new ReadOnlyArray<InputDevice>(devices?.ToArray());

        internal static InputUser Create()
        {
            return new InputUser(new List<InputDevice>());
        }

        /// <summary>Pairs the device to the user (a new user when the given one is not valid).</summary>
        public static InputUser PerformPairingWithDevice(InputDevice device, InputUser user = default)
        {
            if (!user.valid)
            {
                user = Create();
            }
            if (!user.devices.Contains(device))
            {
                user.devices.Add(device);
            }
            return user;
        }
    }
}
