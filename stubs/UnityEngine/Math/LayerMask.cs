// Stand-in for Unity (UnityEngine): LayerMask with a fixed layer table (Unity's built-ins plus the game's layers).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] layerNames = new string[32];

        static LayerMask()
        {
            layerNames[0] = "Default";
            layerNames[1] = "TransparentFX";
            layerNames[2] = "Ignore Raycast";
            layerNames[4] = "Water";
            layerNames[5] = "UI";
            layerNames[8] = "Ground";
            layerNames[9] = "Player";
            layerNames[10] = "Character";
            layerNames[11] = "Enemy";
            layerNames[12] = "ClickableInvisible";
            layerNames[27] = "ArrowCheckpoint";
            layerNames[14] = "HardObject";
            layerNames[15] = "SmartObject";
            layerNames[16] = "NPC";
        }

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(layerNames, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
