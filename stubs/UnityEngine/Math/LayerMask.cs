// Stands in for UnityEngine.LayerMask. The project's layer settings are not available, so a name that
// is not one of the engine's built-in layers gets the next free user layer (8..31) on first request.
using System.Collections.Generic;

namespace UnityEngine {
    public struct LayerMask {
        private static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>();
        private static readonly string[] names = new string[32];
        private static int nextUserLayer = 8;

        private int mask;

        static LayerMask() {
            for (int i = 0; i < layerNames.Length; i++) {
                if (layerNames[i] != null) {
                    layers[layerNames[i]] = i;
                    names[i] = layerNames[i];
                }
            }
        }

        public int value {
            get { return this.mask; }
            set { this.mask = value; }
        }

        public static implicit operator int(LayerMask mask) {
            return mask.mask;
        }

        public static implicit operator LayerMask(int intVal) {
            LayerMask m = new LayerMask();
            m.mask = intVal;
            return m;
        }

        public static int NameToLayer(string layerName) {
            if (string.IsNullOrEmpty(layerName)) {
                return -1;
            }
            lock (layers) {
                int layer;
                if (layers.TryGetValue(layerName, out layer)) {
                    return layer;
                }
                if (nextUserLayer > 31) {
                    return -1;
                }
                layer = nextUserLayer++;
                layers[layerName] = layer;
                names[layer] = layerName;
                return layer;
            }
        }

        public static string LayerToName(int layer) {
            lock (layers) {
                return layer >= 0 && layer < 32 ? (names[layer] ?? "") : "";
            }
        }
    }
}
