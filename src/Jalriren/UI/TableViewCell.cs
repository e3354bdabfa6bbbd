/*
 * Base cell for a scrolling table view, generic over the item type it shows. It stores which data
 * row it currently represents. Its height and its top and bottom edges are read and written
 * through the cached RectTransform in the parent's anchored coordinates. Subclasses override
 * UpdateContent to draw an item and Dispose to clean up.
 */
using UnityEngine;

namespace Jalriren.UI {
public class TableViewCell<T> : ViewController
{
    public int DataIndex { get; set; }

    public float Height
    {
        get { return CachedRectTransform.sizeDelta.y; }
        set
        {
            // sizeDelta is a struct, so it is copied, changed and assigned back.
            var sizeDelta = CachedRectTransform.sizeDelta;
            sizeDelta.y = value;
            CachedRectTransform.sizeDelta = sizeDelta;
        }
    }

    public Vector2 Top
    {
        get
        {
            // Local corners run bottom-left, top-left, top-right, bottom-right. With a centred
            // pivot, a height of 100 and an anchored y of -200, corner 1 has y 50, so Top is -150.
            Vector3[] m_worldCorners = new Vector3[4];
            CachedRectTransform.GetLocalCorners(m_worldCorners);
            return CachedRectTransform.anchoredPosition + new Vector2(0f, m_worldCorners[1].y);
        }
        set
        {
            Vector3[] m_worldCorners = new Vector3[4];
            CachedRectTransform.GetLocalCorners(m_worldCorners);
            // Reverses the getter: the anchored position is moved so that the top edge lands on
            // the given value.
            CachedRectTransform.anchoredPosition = value - new Vector2(0f, m_worldCorners[1].y);
        }
    }

    public Vector2 Bottom
    {
        get
        {
            Vector3[] m_worldCorners = new Vector3[4];
            CachedRectTransform.GetLocalCorners(m_worldCorners);
            return CachedRectTransform.anchoredPosition + new Vector2(0f, m_worldCorners[3].y);
        }
        set
        {
            Vector3[] m_worldCorners = new Vector3[4];
            CachedRectTransform.GetLocalCorners(m_worldCorners);
            // Same as Top, but using corner 3, the bottom edge.
            CachedRectTransform.anchoredPosition = value - new Vector2(0f, m_worldCorners[3].y);
        }
    }

    public virtual void UpdateContent(T itemData) { }

    public virtual void Dispose() { }
}
} // Jalriren.UI
