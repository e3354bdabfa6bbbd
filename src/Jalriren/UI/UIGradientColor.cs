using UnityEngine;

namespace Jalriren.UI
{
    /// <summary>
    /// Horizontal two-colour gradient of the Text on the same object: colorLeft at its left edge,
    /// colorRight at its right edge, which the UI mesh pass blends across the glyphs.
    /// </summary>
    public class UIGradientColor : MonoBehaviour
    {
        public Color colorLeft = Color.white;
        public Color colorRight = Color.white;
    }
}
