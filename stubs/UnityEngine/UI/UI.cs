// Stand-in for Unity's engine: UnityEngine.UI (Graphic, Text, Image, RawImage, Selectable, Button, Toggle,
// ToggleGroup, InputField, ScrollRect, Slider, LayoutElement, Mask, Shadow, Outline). Nothing is drawn: components
// keep their values and fire their events as Unity's do; the width of a text is estimated from its characters.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class Graphic : UIBehaviour {
		static Material defaultGraphicMaterial;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material {
			get { return m_Material ?? defaultGraphicMaterial ?? (defaultGraphicMaterial = new Material(Shader.Find("UI/Default"))); }
			set { m_Material = value; }
		}
		public virtual Texture mainTexture { get { return null; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public CanvasRenderer canvasRenderer { get { return (CanvasRenderer)gameObject.GetComponentNoBlank(typeof(CanvasRenderer)) ?? gameObject.AddComponent<CanvasRenderer>(); } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		[SerializeField] string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;
		[SerializeField] FontStyle m_FontStyle;
		[SerializeField] TextAnchor m_Alignment;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }

		// Rich-text tags are not counted; a full-width character is fontSize wide, others half of it.
		public virtual float preferredWidth {
			get {
				float max = 0f;
				foreach (string line in System.Text.RegularExpressions.Regex.Replace(m_Text, "<[^<>]+>", "").Split('\n')) {
					float w = 0f;
					foreach (char c in line) w += c < 0x2E80 || (c >= 0xFF61 && c <= 0xFF9F) ? m_FontSize * 0.5f : m_FontSize;
					max = Math.Max(max, w);
				}
				return max;
			}
		}
	}

	public class Image : MaskableGraphic {
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public override Texture mainTexture { get { return m_Sprite != null ? m_Sprite.texture : null; } }
	}

	public class RawImage : MaskableGraphic {
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
		public override Texture mainTexture { get { return m_Texture; } }
	}

	public struct ColorBlock {
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;
		[SerializeField] ColorBlock m_Colors = new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f), pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f) };

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }

		// Interactable unless this or a parent CanvasGroup says otherwise.
		public virtual bool IsInteractable () {
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent) {
				CanvasGroup g = t.gameObject.GetComponentNoBlank(typeof(CanvasGroup)) as CanvasGroup;
				if (g != null && g.enabled) { if (!g.interactable) return false; if (g.ignoreParentGroups) break; }
			}
			return true;
		}
		public virtual void Select () { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
		public virtual void OnPointerDown (PointerEventData eventData) { }
		public virtual void OnPointerUp (PointerEventData eventData) { }
		public virtual void OnPointerEnter (PointerEventData eventData) { }
		public virtual void OnPointerExit (PointerEventData eventData) { }
		protected override void Awake () { if (m_TargetGraphic == null) m_TargetGraphic = gameObject.GetComponentNoBlank(typeof(Graphic)) as Graphic; }
	}

	public class Button : Selectable, IPointerClickHandler {
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnPointerClick (PointerEventData eventData) {
			if ((eventData == null || eventData.button == PointerEventData.InputButton.Left) && IsActive() && IsInteractable()) m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler {
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group {
			get { return m_Group; }
			set {
				if (m_Group != null) m_Group.toggles.Remove(this);
				m_Group = value;
				if (m_Group != null && IsActive()) { m_Group.Register(this); if (m_IsOn) m_Group.NotifyToggleOn(this); }
			}
		}
		// In a group that allows no switch-off, the last toggle on stays on.
		public bool isOn {
			get { return m_IsOn; }
			set {
				if (m_IsOn == value) return;
				if (!value && m_Group != null && IsActive() && !m_Group.allowSwitchOff && !m_Group.toggles.Exists(t => t != this && t.m_IsOn)) return;
				m_IsOn = value;
				if (m_IsOn && m_Group != null && IsActive()) m_Group.NotifyToggleOn(this);
				onValueChanged.Invoke(m_IsOn);
			}
		}
		protected override void OnEnable () { if (m_Group != null) { m_Group.Register(this); if (m_IsOn) m_Group.NotifyToggleOn(this); } }
		protected override void OnDisable () { if (m_Group != null) m_Group.toggles.Remove(this); }
		public virtual void OnPointerClick (PointerEventData eventData) {
			if ((eventData == null || eventData.button == PointerEventData.InputButton.Left) && IsActive() && IsInteractable()) isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour {
		[SerializeField] internal bool allowSwitchOff;
		internal readonly List<Toggle> toggles = new List<Toggle>();
		internal void Register (Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
		internal void NotifyToggleOn (Toggle toggle) {
			bool a = allowSwitchOff;
			allowSwitchOff = true;
			foreach (Toggle t in toggles.ToArray()) if (t != toggle) t.isOn = false;
			allowSwitchOff = a;
		}
	}

	public class InputField : Selectable {
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		[SerializeField] Text m_TextComponent;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		bool focused;

		public string text {
			get { return m_Text; }
			set {
				string v = value ?? "";
				if (m_Text == v) return;
				m_Text = v;
				if (m_TextComponent != null) m_TextComponent.text = v;
				m_OnValueChanged.Invoke(v);
			}
		}
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public void ActivateInputField () { focused = true; }
		// Ending the edit sends onEndEdit with the text, as Unity does when the keyboard closes.
		public void DeactivateInputField () { if (!focused) return; focused = false; m_OnEndEdit.Invoke(m_Text); }
	}

	public class Slider : Selectable {
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public float value {
			get { return m_Value; }
			set {
				float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (m_Value == v) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
	}

	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler {
		public enum MovementType { Unrestricted, Elastic, Clamped }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] bool m_Inertia = true;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		Vector2 dragStartContent, dragStartPointer;
		bool dragging;

		// An open ScrollRect (see Open.cs) gets a blank child "Content", as its scene or prefab file would wire one.
		public RectTransform content {
			get { if (m_Content == null && gameObject.isOpen) m_Content = transform.Find("Content") as RectTransform; return m_Content; }
			set { m_Content = value; }
		}
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
		public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// The room the content has to move inside the view; normalized positions run 0..1 over it
		// (0 = left/bottom, 1 = right/top, as Unity's). An open content (a scene file's) scrolled one way only is
		// at least as long as its active children side by side, as the layout group and size fitter on it make it.
		Vector2 Room () {
			if (m_Content == null) return Vector2.zero;
			Rect c = m_Content.rect, v = ((RectTransform)transform).rect;
			float w = c.width, h = c.height, sum = 0f;
			if (m_Content.gameObject.isOpen && m_Horizontal != m_Vertical) {
				foreach (Transform t in m_Content) if (t.gameObject.activeSelf) sum += m_Horizontal ? ((RectTransform)t).rect.width : ((RectTransform)t).rect.height;
				if (m_Horizontal) w = Math.Max(w, sum); else h = Math.Max(h, sum);
			}
			return new Vector2(Math.Max(0f, w - v.width), Math.Max(0f, h - v.height));
		}
		public float horizontalNormalizedPosition {
			get { Vector2 r = Room(); return r.x > 0f ? Mathf.Clamp01(-m_Content.anchoredPosition.x / r.x) : 0f; }
			set { if (m_Content == null) return; Vector2 p = m_Content.anchoredPosition; p.x = -Mathf.Clamp01(value) * Room().x; Move(p); }
		}
		public float verticalNormalizedPosition {
			get { Vector2 r = Room(); return r.y > 0f ? Mathf.Clamp01(1f - m_Content.anchoredPosition.y / r.y) : 0f; }
			set { if (m_Content == null) return; Vector2 p = m_Content.anchoredPosition; p.y = (1f - Mathf.Clamp01(value)) * Room().y; Move(p); }
		}
		public Vector2 normalizedPosition {
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
		}

		void Move (Vector2 p) {
			if (m_Content.anchoredPosition == p) return;
			m_Content.anchoredPosition = p;
			m_OnValueChanged.Invoke(normalizedPosition);
		}

		public virtual void StopMovement () { velocity = Vector2.zero; }
		public virtual void OnInitializePotentialDrag (PointerEventData eventData) { velocity = Vector2.zero; }
		public virtual void OnBeginDrag (PointerEventData eventData) {
			if (m_Content == null || !IsActive()) return;
			dragging = true;
			dragStartPointer = eventData.position;
			dragStartContent = m_Content.anchoredPosition;
		}
		public virtual void OnDrag (PointerEventData eventData) {
			if (!dragging || m_Content == null) return;
			Vector2 d = eventData.position - dragStartPointer;
			Vector2 p = dragStartContent + new Vector2(m_Horizontal ? d.x : 0f, m_Vertical ? d.y : 0f);
			if (m_MovementType != MovementType.Unrestricted) {
				Vector2 r = Room();
				p = new Vector2(Mathf.Clamp(p.x, -r.x, 0f), Mathf.Clamp(p.y, 0f, r.y));
			}
			Move(p);
		}
		public virtual void OnEndDrag (PointerEventData eventData) { dragging = false; }
		protected virtual void LateUpdate () { }
	}

	public class LayoutElement : UIBehaviour {
		public virtual float minHeight { get; set; } = -1f;
		public virtual float preferredHeight { get; set; } = -1f;
	}

	public class Mask : UIBehaviour { }

	public class Shadow : UIBehaviour {
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
	}

	public class Outline : Shadow { }
}
