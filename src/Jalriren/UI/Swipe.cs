/*
 * Turns a drag on this UI element into at most one swipe callback: up, down, left or right.
 * Begin-drag records the time and the press position. End-drag measures the elapsed time and the
 * straight-line distance, drops gestures that are too slow or too short, picks the dominant axis
 * and invokes the delegate for that direction if one is assigned. Both limits are public fields
 * and can be tuned for each instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Jalriren.UI {
public class Swipe : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Defaults: a swipe must finish within 0.5 s and cover at least 50 units of the screen
    /// positions the event system reports.
    /// </summary>
    private const float MAX_SWIPE_TIME = 0.5f;
    private const float MIN_SWIPE_DIST = 50f;

    // スワイプ時のデリゲート
    public delegate void OnSwipe();
    public OnSwipe onSwipeUp;
    public OnSwipe onSwipeDown;
    public OnSwipe onSwipeLeft;
    public OnSwipe onSwipeRight;

    public float maxSwipeTime = MAX_SWIPE_TIME;
    public float minSwipeDist = MIN_SWIPE_DIST;

    private float _fingerStartTime = 0f;
    private Vector2 _fingerStartPos = Vector2.zero;

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        _fingerStartTime = Time.time;
        // Uses the position where the press began, not the current one, so movement made before
        // dragging was recognised still counts towards the distance.
        _fingerStartPos = eventData.pressPosition;
    }

    /// <summary>
    /// Kept empty because the event system sends begin-drag and end-drag only to objects that also
    /// handle drag.
    /// </summary>
    void IDragHandler.OnDrag(PointerEventData eventData)
    {
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        float gestureTime = Time.time - _fingerStartTime;
        float gestureDist = (eventData.position - _fingerStartPos).magnitude;

        // 判定外
        if (gestureTime > maxSwipeTime)
        {
            return;
        }
        if (gestureDist < minSwipeDist)
        {
            return;
        }

        // スワイプ方向の判定
        Vector2 direction = eventData.position - _fingerStartPos;
        Vector2 swipeType = Vector2.zero;

        // Ties go to the vertical axis. For example, a movement of (80, -20) has |80| > |-20|, so
        // it counts as horizontal with sign +1, a right swipe.
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
        {
            swipeType = Vector2.right * Mathf.Sign(direction.x);
        }
        else
        {
            swipeType = Vector2.up * Mathf.Sign(direction.y);
        }

        // スワイプのデリゲートを呼ぶ
        if (swipeType.x != 0f)
        {
            if (swipeType.x > 0f)
            {
                if (onSwipeRight != null)
                {
                    onSwipeRight();
                }
            }
            else
            {
                if (onSwipeLeft != null)
                {
                    onSwipeLeft();
                }
            }
        }
        if (swipeType.y != 0f)
        {
            if (swipeType.y > 0f)
            {
                if (onSwipeUp != null)
                {
                    onSwipeUp();
                }
            }
            else
            {
                if (onSwipeDown != null)
                {
                    onSwipeDown();
                }
            }
        }

    }

    protected override void Awake() { }

    protected override void Start() { }
    private void Update() { }
} // Swipe
} // Jalriren.UI
