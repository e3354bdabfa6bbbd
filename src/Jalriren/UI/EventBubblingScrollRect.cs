/*
 * A ScrollRect for nested scrolling: a drag that runs mostly along an axis this view does not
 * scroll is handed up through DoParentEventSystemHandler, and any other drag scrolls this view.
 * The choice is made once in OnBeginDrag from that event's delta and kept in routeToParent until
 * OnEndDrag. That way OnDrag and OnEndDrag go to the same target OnBeginDrag chose.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;


namespace Jalriren.UI
{
public class EventBubblingScrollRect : ScrollRect
{
    /// <summary>
    /// True for the whole of a drag that belongs to the parent, and reset at the end of each drag.
    /// </summary>
    bool routeToParent;

    public override void OnInitializePotentialDrag(PointerEventData eventData)
    {
        // Both the parent and this view get the potential-drag call, because which of them will
        // take the drag is not known until OnBeginDrag.
        transform.DoParentEventSystemHandler<IInitializePotentialDragHandler>(parent => parent.OnInitializePotentialDrag(eventData));
        base.OnInitializePotentialDrag(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (routeToParent)
        {
            transform.DoParentEventSystemHandler<IDragHandler>(parent => parent.OnDrag(eventData));
        }
        else
        {
            base.OnDrag(eventData);
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        // Example: a vertical-only list receiving delta (8, 3) has |x| > |y| and no horizontal
        // scrolling, so the drag goes to the parent. A tie where |x| == |y| passes neither test
        // and stays here.
        if (!this.horizontal && Math.Abs(eventData.delta.x) > Math.Abs(eventData.delta.y))
        {
            routeToParent = true;
        }
        else if (!this.vertical && Math.Abs(eventData.delta.x) < Math.Abs(eventData.delta.y))
        {
            routeToParent = true;
        }
        else
        {
            routeToParent = false;
        }

        if (routeToParent)
        {
            transform.DoParentEventSystemHandler<IBeginDragHandler>(parent => parent.OnBeginDrag(eventData));
        }
        else
        {
            base.OnBeginDrag(eventData);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (routeToParent)
        {
            transform.DoParentEventSystemHandler<IEndDragHandler>(parent => parent.OnEndDrag(eventData));
        }
        else
        {
            base.OnEndDrag(eventData);
        }

        routeToParent = false;
    }
}

} // UI
