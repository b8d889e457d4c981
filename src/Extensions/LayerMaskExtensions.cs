/*
 * Tests a layer's bit in the mask; layer 3 checks the bit with value 8.
 */
using UnityEngine;

namespace Extensions
{
    public static class LayerMaskExtensions
    {
        public static bool ContainsLayer(this LayerMask layerMask, int layer)
        {
            return (layerMask & (1 << layer)) != 0;
        }
    }
}
