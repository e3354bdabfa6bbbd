/*
 * Starts a drag when a begin-drag event arrives while the left mouse button is held. StartDrag
 * records the starting position and the event camera, then raises onStartDrag. It then subscribes
 * to per-frame mouse movement and to the first frame on which the button is up. OnDragEnd and
 * Cancel both finish through LocalDispose, which clears the drag state and both subscriptions.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Jalriren.UI
{
    /// <summary>ドラッグ可能なUI。Rigidbodyを用いる物理演算ではなく、UIのRectTransform.position自体を書き換えて動かす</summary>
    [DisallowMultipleComponent]
    public class Draggable : MonoBehaviour
    {

        public RectTransform _knob;                     //掴む部分。

        //===== 内部用 =====
        private RectTransform _rectTransform;
        private bool _dragging;
        private Camera _eventCamera;
        private Vector3? _dragStartPosition;
        private IDisposable _draggingSubscription;
        private IDisposable _endDragSubscription;



        /// <summary>
        /// When no knob is assigned, the element itself is the knob, so the grab offset in
        /// GetPositionFromScreenPoint becomes zero.
        /// </summary>
        private RectTransform knob { get { return _knob ?? (_knob = rectTransform); } }
        private RectTransform rectTransform { get { return _rectTransform ?? (_rectTransform = transform as RectTransform); } }

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action<Vector2> onStartDrag = _ => { };
        public event Action<Vector2> onDragging = _ => { };
        public event Action<Vector2> onEndDrag = _ => { };

        public bool dragging { get { return _dragging; } }


        void Awake()
        {

            // OnBeginDragが呼ばれたらドラッグ開始
            gameObject.AddComponent<ObservableBeginDragTrigger>().OnBeginDragAsObservable()
                .Subscribe(eventData => StartDrag(eventData.pressEventCamera));

            // 使用しているInputモジュールの影響を受けないために自前でイベント管理
            // UniRxが提供するObservableTriggerが裏で動作している。
            gameObject.AddComponent<ObservableDragTrigger>();
        }	

        //新規に作成したドラッグ状態に移行する
        public void StartDrag(Camera eventCamera)
        {
            if (!Input.GetMouseButton(0) || _dragging) return;            //ドラッグできる条件
            _eventCamera = eventCamera;
            // Saved so that Cancel can put the element back where the drag began.
            _dragStartPosition = rectTransform.anchoredPosition3D;
            _dragging = true;

            OnDragStart(Input.mousePosition);
            // An onStartDrag listener may call Cancel, which clears _dragging; checking again here
            // avoids subscribing for a drag that was already cancelled.
            if (!dragging) return;

            Vector2 oldMousePosition = Vector2.zero;
            // Emits during Update only on frames where the mouse position has changed, moving the
            // element and raising onDragging.
            _draggingSubscription = this.ObserveEveryValueChanged(self => Input.mousePosition, FrameCountType.Update)
                .Subscribe(_ =>
                {
                    oldMousePosition = Input.mousePosition;
                    OnDragging(Input.mousePosition);
                });
            // First completes after the first Update frame with the button up, so the end of the
            // drag is handled once.
            _endDragSubscription = this.UpdateAsObservable()
                .Where(self => !Input.GetMouseButton(0))
                .First()
                .Subscribe(_ =>
                {
                    OnDragEnd(Input.mousePosition);
                });	
        }

        protected void OnDragStart(Vector2 point)
        {
            Debug.Log("OnDragStart");
            onStartDrag(point);
            // Same cancellation check: if a listener cancelled the drag, the element is not moved
            // to the pointer.
            if (!_dragging) return;
			SetPositionFromScreenPoint(point);
        }

        //ドラッグ中
        protected void OnDragging(Vector2 point)
        {
            onDragging(point);
			SetPositionFromScreenPoint(point);
        }

        protected void OnDragEnd(Vector2 point)
        {
            Debug.Log("OnDragFinish");
            onEndDrag(point);
			SetPositionFromScreenPoint(point);
			LocalDispose();
        }

        //ドラッグの取り消し 
        public void Cancel()
        {
            if (_dragStartPosition.HasValue)
                rectTransform.anchoredPosition3D = _dragStartPosition.Value;
            LocalDispose();
        }

        private void LocalDispose()
        {
            _dragging = false;

            if (_draggingSubscription != null)
            {
                _draggingSubscription.Dispose();
                _draggingSubscription = null;
            }
            if (_endDragSubscription != null)
            {
                _endDragSubscription.Dispose();
                _endDragSubscription = null;
            }
            _dragStartPosition = null;
            _eventCamera = null;
        }

        protected virtual Vector3 GetPositionFromScreenPoint(Vector2 screenPoint)
        {
            Vector3 globalMousePos = Vector3.zero;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent as RectTransform, screenPoint, _eventCamera, out globalMousePos);
            // Example: element at (0, 0, 0) and knob at (20, 10, 0) give an offset of (-20, -10,
            // 0); a pointer at (100, 100, 0) then places the element at (80, 90, 0), so the knob
            // sits under the pointer.
            var diffFromKnob = rectTransform.position - knob.position;
            return globalMousePos + diffFromKnob;

        }
        private void SetPositionFromScreenPoint(Vector2 screenPoint)
        {
            rectTransform.position = GetPositionFromScreenPoint(screenPoint);
        }
    }
}
