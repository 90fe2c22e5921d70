// Stand-in for Unity's API: LayerMask, with Unity's built-in layer names and the names the host sets. Not the engine; lets the game's scripts run.
namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            int layer;
            if (layerName != null && Host.layersByName.TryGetValue(layerName, out layer)) return layer;
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                default: return -1;
            }
        }
    }
}
