// Stand-in for Unity's engine: UnityEngine.EventSystems (handler interfaces, PointerEventData, EventSystem,
// EventTrigger, UIBehaviour, ExecuteEvents). No input module runs: the host sends pointer events with
// ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler)
// or by calling the handlers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems {
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter (PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit (PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown (PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp (PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick (PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag (PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag (PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag (PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag (PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop (PointerEventData eventData); }

	public class BaseEventData {
		/// <summary>
		/// The event system is dropped in this stub; Unity's BaseEventData keeps it for its
		/// selectedObject and currentInputModule.
		/// </summary>
		public BaseEventData (EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData {
		public enum InputButton { Left, Right, Middle }

		public PointerEventData (EventSystem eventSystem) : base(eventSystem) { }

		public GameObject pointerDrag { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public InputButton button { get; set; }
		/// <summary>
		/// Always null here; Unity's gives the press raycast's camera, which is null only for an
		/// overlay canvas.
		/// </summary>
		public Camera pressEventCamera { get { return null; } }
	}

	public abstract class UIBehaviour : MonoBehaviour {
		protected virtual void Awake () { }
		protected virtual void OnEnable () { }
		protected virtual void Start () { }
		protected virtual void OnDisable () { }
		protected virtual void OnDestroy () { }
		public virtual bool IsActive () { return isActiveAndEnabled; }
	}

	// Each loaded scene holds one (Engine.MakeScene adds it when none is left).
	public class EventSystem : UIBehaviour {
		GameObject selected;
		/// <summary>
		/// Searched for on each read here; Unity keeps a list of enabled event systems and returns
		/// its first.
		/// </summary>
		public static EventSystem current { get { return Object.FindObjectOfType<EventSystem>(); } }
		/// <summary>
		/// The default here is 5; Unity's is 10.
		/// </summary>
		public int pixelDragThreshold { get; set; } = 5;
		/// <summary>
		/// Only stored here; Unity's also sends deselect to the old object and select to the new
		/// one.
		/// </summary>
		public void SetSelectedGameObject (GameObject selected) { this.selected = selected; }
	}

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
		IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler {
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry {
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] List<Entry> m_Delegates;

		public List<Entry> triggers { get { return m_Delegates ?? (m_Delegates = new List<Entry>()); } set { m_Delegates = value; } }

		void Execute (EventTriggerType id, BaseEventData eventData) {
			foreach (Entry e in triggers.ToArray()) if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
		}
		public virtual void OnPointerEnter (PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
		public virtual void OnPointerExit (PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
		public virtual void OnPointerDown (PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp (PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
		public virtual void OnPointerClick (PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
		public virtual void OnInitializePotentialDrag (PointerEventData eventData) { Execute(EventTriggerType.InitializePotentialDrag, eventData); }
		public virtual void OnBeginDrag (PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
		public virtual void OnDrag (PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
		public virtual void OnEndDrag (PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
		public virtual void OnDrop (PointerEventData eventData) { Execute(EventTriggerType.Drop, eventData); }
	}

	public static class ExecuteEvents {
		public delegate void EventFunction<T1> (T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick((PointerEventData)d); } }
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, d) => h.OnPointerDown((PointerEventData)d); } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, d) => h.OnPointerUp((PointerEventData)d); } }

		// Sends the event to every enabled handler on the object; exceptions are logged, as the event system does.
		public static bool Execute<T> (GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
			bool any = false;
			if (target == null || !target.activeInHierarchy) return false;
			foreach (Component c in target.GetComponents<Component>()) {
				if (!(c is T h) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
				any = true;
				try { functor(h, eventData); } catch (Exception e) { Engine.LogException(e); }
			}
			return any;
		}
	}
}
