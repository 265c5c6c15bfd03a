// Stand-in for the Unity engine (UnityEngine): LayerMask and the layer table.
using System;

namespace UnityEngine
{
    /// <summary>A bit mask of layers; the static part holds the layer names (Engine.SetLayerName extends them).</summary>
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] names = new string[32];

        private int m_Mask;

        static LayerMask()
        {
            Clear();
        }

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
            {
                if (names[i] == layerName && !string.IsNullOrEmpty(layerName))
                {
                    return i;
                }
            }
            return -1;
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        internal static void SetName(int layer, string name)
        {
            names[layer] = name;
        }

        internal static void Clear()
        {
            Array.Clear(names, 0, names.Length);
            // Indices 0, 1, 2, 4 and 5 hold Unity's built-in layer names. Every other name comes
            // from this fixed table here, whereas Unity reads user layers from the project's tag
            // and layer settings.
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "Terrain";
            names[9] = "Ground";
            names[13] = "Interact";
            names[19] = "Player";
            names[20] = "PlayerGroundPlane";
            names[21] = "BuildingHelper";
            names[22] = "Construct";
            names[23] = "ConstructIgnore";
            names[26] = "Decoration";
            names[30] = "DecorationIgnore";
        }
    }
}
