// Stands in for UnityEngine.LayerMask. The project's layer settings are not available, so a name that
// is not one of the engine's built-in layers gets the next free user layer (8..31) on first request.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        private static int nextUserLayer = 8;

        private int mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m = new LayerMask();
            m.mask = intVal;
            return m;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int layer;
            if (layers.TryGetValue(layerName, out layer))
            {
                return layer;
            }
            if (nextUserLayer > 31)
            {
                return -1;
            }
            layer = nextUserLayer++;
            layers[layerName] = layer;
            return layer;
        }
    }
}
