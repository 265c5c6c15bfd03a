// Stand-in for the Unity engine (UnityEngine): legacy Input; nothing is pressed unless a test or the host sets it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Key codes (Unity's numbering) for the keys src and tests name.</summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>
    /// Legacy input. Keys, buttons, mouse buttons and axes are set with SetKey/SetButton/SetMouseButton/SetAxis;
    /// a press counts as "down" (and a release as "up") during the next frame that Engine.Step runs.
    /// </summary>
    public static class Input
    {
        private static readonly Dictionary<string, int> pressed = new Dictionary<string, int>();
        private static readonly Dictionary<string, int> released = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode key, bool down) => Set("key:" + key, down);

        public static void SetButton(string buttonName, bool down) => Set("button:" + buttonName, down);

        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static bool GetKey(KeyCode key) => pressed.ContainsKey("key:" + key);
        public static bool GetKeyDown(KeyCode key) => IsThisFrame(pressed, "key:" + key);
        /// <summary>
        /// An unknown key name gives KeyCode.None and so false here; Unity throws an
        /// ArgumentException.
        /// </summary>
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => IsThisFrame(released, "key:" + (KeyCode.Mouse0 + button));

        public static bool GetButton(string buttonName) => pressed.ContainsKey("button:" + buttonName);
        public static bool GetButtonDown(string buttonName) => IsThisFrame(pressed, "button:" + buttonName);
        public static bool GetButtonUp(string buttonName) => IsThisFrame(released, "button:" + buttonName);

        /// <summary>
        /// An axis that was never set reads 0 here; Unity throws for an axis that is not defined in
        /// the input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        /// <summary>
        /// Same value as GetAxis here; Unity's GetAxis smooths keyboard and joystick input, and
        /// only the raw value skips that.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        private static KeyCode Parse(string name)
        {
            return Enum.TryParse(name.Replace(" ", ""), true, out KeyCode key) ? key : KeyCode.None;
        }

        private static void Set(string id, bool down)
        {
            if (down && !pressed.ContainsKey(id))
            {
                pressed[id] = NextFrame;
            }
            else if (!down && pressed.Remove(id))
            {
                released[id] = NextFrame;
            }
        }

        private static bool IsThisFrame(Dictionary<string, int> frames, string id)
        {
            return frames.TryGetValue(id, out int frame) && frame == Time.frameCount;
        }

        private static int NextFrame => Time.frameCount + 1;

        private static void Clear()
        {
            pressed.Clear();
            released.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }

        static Input()
        {
            Engine.RegisterReset(Clear);
        }
    }
}
