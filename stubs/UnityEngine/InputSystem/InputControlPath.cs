// Stand-in for the Unity Input System package (UnityEngine.InputSystem): InputControlPath, readable names of control paths.
using System;
using System.Text;

namespace UnityEngine.InputSystem
{
    /// <summary>Reads control paths such as "&lt;Keyboard&gt;/leftShift" or "&lt;Gamepad&gt;/leftStick/up".</summary>
    public static class InputControlPath
    {
        /// <summary>What ToHumanReadableString leaves out.</summary>
        [Flags]
        public enum HumanReadableStringOptions
        {
            None = 0,
            OmitDevice = 1 << 1,
            UseShortNames = 1 << 2
        }

        /// <summary>
        /// "&lt;Keyboard&gt;/leftShift" gives "Left Shift [Keyboard]" ("Left Shift" with OmitDevice);
        /// each part of the control path is split into capitalised words ("dpad" gives "D-Pad").
        /// </summary>
        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            string device = null;
            string controlPart = path;
            if (path.StartsWith("<"))
            {
                int close = path.IndexOf('>');
                device = path.Substring(1, close - 1);
                controlPart = path.Substring(close + 1).TrimStart('/');
            }
            else if (path.StartsWith("/"))
            {
                int slash = path.IndexOf('/', 1);
                device = slash < 0 ? path.Substring(1) : path.Substring(1, slash - 1);
                controlPart = slash < 0 ? string.Empty : path.Substring(slash + 1);
            }
            string[] parts = controlPart.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = Readable(parts[i]);
            }
            string readable = string.Join("/", parts);
            // Only OmitDevice is read here. UseShortNames and the control argument have no effect,
            // while Unity uses them to pick short display names from the control's layout.
            if (device != null && (options & HumanReadableStringOptions.OmitDevice) == 0)
            {
                readable += " [" + device + "]";
            }
            return readable;
        }

        /// <summary>The layout of "&lt;Layout&gt;/..." paths, else null.</summary>
        public static string TryGetDeviceLayout(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith("<"))
            {
                return null;
            }
            int close = path.IndexOf('>');
            return close < 0 ? null : path.Substring(1, close - 1);
        }

        private static string Readable(string name)
        {
            if (name.Equals("dpad", StringComparison.OrdinalIgnoreCase))
            {
                return "D-Pad";
            }
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (i == 0)
                {
                    text.Append(char.ToUpperInvariant(c));
                }
                else if (char.IsUpper(c) && !char.IsUpper(name[i - 1]))
                {
                    text.Append(' ').Append(c);
                }
                else
                {
                    text.Append(c);
                }
            }
            return text.ToString();
        }
    }
}
