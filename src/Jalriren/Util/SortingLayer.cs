/*
 * Applies a sorting layer name and order to the Renderer on the same GameObject once in Start,
 * also in edit mode. Without a Renderer it does nothing.
 */
using UnityEngine;


namespace Jalriren.Util {
    [ExecuteInEditMode]
    public class SortingLayer : MonoBehaviour
    {
        [SortingLayerName(true)]
        public string layerName = "Default";
        public int sortingOrder = 0;
        void Start()
        {
            Renderer renderer = GetComponent<Renderer>();

            if (renderer == null)
            {
                return;
            }

            // A null name keeps the renderer's current layer, but the order is still set.
            if (layerName != null)
            {
                renderer.sortingLayerName = layerName;
            }

            renderer.sortingOrder = sortingOrder;
        }
    }
}
