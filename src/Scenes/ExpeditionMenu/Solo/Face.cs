/*
 * Shows one party slot of the solo battle field as a face icon with name, HP and MP gauges. It
 * lets the player swap units between slots by dragging, or open a unit's detail screen by holding.
 * Initialize binds a unit and subscribes to its HP and MP so the gauges follow changes, and
 * ClearSlot undoes that binding. The static ignoreDragEvent flag picks the mode for every face at
 * once: when true only the long press acts, and when false only drag and drop acts. A single
 * static ghost icon follows the pointer while dragging, and drops are handed to
 * SoloBattleField.ChangeUnit.
 */
using Jalriren.Battle.Solo;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.Sound;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scenes.ExpeditionMenu.Solo
{
	public class Face : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDropHandler
	{
		[SerializeField]
		private GameObject DraggingFaceIconPrefab;

		[SerializeField]
		private SEContainer successSE;

		[SerializeField]
		private SEContainer failureSE;

		[SerializeField]
		private SEContainer cursorSE;

		private GameObject _hpGaugeGO;

		private GameObject _mpGaugeGO;

		private Text _charNameText;

		private Text _hpText;

		private Text _mpText;

		private Image _faceImage;

		private Image _frameImage;

		private Image _backImage;

		private GameObject _friendTagGO;

		private GameObject _helperTagGO;

		private GameObject _selectFrameGO;

		/// <summary>
		/// Stays -1 until SetSlotNo runs. Slot 0 can never be dragged or dropped onto, and
		/// GetPartyNo maps -1 to -1.
		/// </summary>
		private int _slotNo = -1;

		private FieldMapUnitVO _fieldMapUnitVO;

		private SoloBattleField _soloBattleField;

		private IDisposable _hpDisposable;

		private IDisposable _mpDisposable;

		private Camera _menuCamera;

		private RectTransform _soloBattleFieldRT;

		private RectTransform _draggingObjectRT;

		/// <summary>
		/// Static, so one value governs every face. InitializeFace sets it to true, which enables
		/// the long press and blocks drag handling.
		/// </summary>
		public static bool ignoreDragEvent;

		/// <summary>
		/// A shared ghost icon, so at most one exists across all faces. OnPointerEnter treats a
		/// non-null value as a drag in progress.
		/// </summary>
		private static GameObject _draggingObject;

		/// <summary>
		/// Gauge colors taken in Start. They are restored when HP is above zero and multiplied by
		/// gray when HP reaches zero.
		/// </summary>
		private Color _hpOrgColor;

		private Color _mpOrgColor;

		private IDisposable _pointerDownSubscription;

		/// <summary>
		/// Child lookups are cached. Unity's null comparison also reports a destroyed object as
		/// null, so the getter searches again in that case.
		/// </summary>
		private GameObject hpGaugeGO
		{
			get
			{
				if (_hpGaugeGO == null)
				{
					_hpGaugeGO = this.FindDeep("HpGauge");
				}
				return _hpGaugeGO;
			}
		}

		private GameObject mpGaugeGO
		{
			get
			{
				if (_mpGaugeGO == null)
				{
					_mpGaugeGO = this.FindDeep("MpGauge");
				}
				return _mpGaugeGO;
			}
		}

		private Text charNameText
		{
			get
			{
				if (_charNameText == null)
				{
					_charNameText = this.FindDeep("CharNameText").GetComponent<Text>();
				}
				return _charNameText;
			}
		}

		private Text hpText
		{
			get
			{
				if (_hpText == null)
				{
					_hpText = this.FindDeep("HpText").GetComponent<Text>();
				}
				return _hpText;
			}
		}

		private Text mpText
		{
			get
			{
				if (_mpText == null)
				{
					_mpText = this.FindDeep("MpText").GetComponent<Text>();
				}
				return _mpText;
			}
		}

		private Image faceImage
		{
			get
			{
				if (_faceImage == null)
				{
					_faceImage = this.FindDeep("UnitFaceIcon").FindDeep("IconImage").GetComponent<Image>();
				}
				return _faceImage;
			}
		}

		private Image frameImage
		{
			get
			{
				if (_frameImage == null)
				{
					_frameImage = this.FindDeep("UnitFaceIcon").FindDeep("Frame").GetComponent<Image>();
				}
				return _frameImage;
			}
		}

		private Image backImage
		{
			get
			{
				if (_backImage == null)
				{
					_backImage = this.FindDeep("UnitFaceIcon").FindDeep("Back").GetComponent<Image>();
				}
				return _backImage;
			}
		}

		private GameObject friendTagGO
		{
			get
			{
				if (_friendTagGO == null)
				{
					_friendTagGO = this.FindDeep("FriendTag", true);
				}
				return _friendTagGO;
			}
		}

		private GameObject helperTagGO
		{
			get
			{
				if (_helperTagGO == null)
				{
					_helperTagGO = this.FindDeep("HelperTag", true);
				}
				return _helperTagGO;
			}
		}

		private GameObject selectFrameGO
		{
			get
			{
				if (_selectFrameGO == null)
				{
					_selectFrameGO = this.FindDeep("SelectFrame", true);
				}
				return _selectFrameGO;
			}
		}

		public int slotNo
		{
			get
			{
				return _slotNo;
			}
		}

		public FieldMapUnitVO fieldMapUnitVO
		{
			get
			{
				return _fieldMapUnitVO;
			}
		}

		private void Start()
		{
			// UpdateHp reads these, so until Start runs they hold the default all-zero color.
			_hpOrgColor = hpGaugeGO.GetComponent<Image>().color;
			_mpOrgColor = mpGaugeGO.GetComponent<Image>().color;
		}

		/// <summary>
		/// Call when the field is built. It restores long-press mode and destroys any ghost left
		/// from an earlier drag; the method is static because the ghost is shared by every face.
		/// </summary>
		public static void InitializeFace()
		{
			ignoreDragEvent = true;
			ClearDraggingObject();
		}

		public void Initialize(SoloBattleField soloBattleField, FieldMapUnitVO a_fieldMapUnitVO)
		{
			_soloBattleField = soloBattleField;
			// FirstOrDefault gives null if no active camera has this name.
			_menuCamera = Camera.allCameras.FirstOrDefault((Camera c) => c.name == "MenuCamera");
			_soloBattleFieldRT = _soloBattleField.GetComponent<RectTransform>();
			// Clearing first disposes the previous unit's HP and MP subscriptions, so a reused
			// face is never driven by two units. A null unit leaves the slot shown empty.
			ClearSlot();
			if (!(a_fieldMapUnitVO == null))
			{
				InitSlot(a_fieldMapUnitVO);
			}
		}

		private void ClearSlot()
		{
			if (_hpDisposable != null)
			{
				_hpDisposable.Dispose();
			}
			_hpDisposable = null;
			if (_mpDisposable != null)
			{
				_mpDisposable.Dispose();
			}
			_mpDisposable = null;
			_fieldMapUnitVO = null;
			hpText.text = string.Empty;
			mpText.text = string.Empty;
			hpGaugeGO.GetComponent<Image>().fillAmount = 0f;
			mpGaugeGO.GetComponent<Image>().fillAmount = 0f;
			faceImage.enabled = false;
			faceImage.color = Color.gray;
			faceImage.sprite = null;
			// A dimmed frame and a half-transparent back mark the empty slot.
			frameImage.color = new Color(0.75f, 0.75f, 0.75f);
			backImage.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			charNameText.text = string.Empty;
			friendTagGO.SetActive(false);
			helperTagGO.SetActive(false);
		}

		private void InitSlot(FieldMapUnitVO a_fieldMapUnitVO)
		{
			_fieldMapUnitVO = a_fieldMapUnitVO;
			Texture2D faceTexture = _fieldMapUnitVO.faceTexture;
			faceImage.enabled = true;
			faceImage.color = Color.white;
			// Builds a new sprite covering the whole texture, with its pivot at the center.
			faceImage.sprite = Sprite.Create(faceTexture, new Rect(Vector2.zero, new Vector2(faceTexture.width, faceTexture.height)), new Vector2(0.5f, 0.5f));
			// The frame tint indexes the job color table by job_kind.
			frameImage.color = UIConstValues.COLOR_JOB[a_fieldMapUnitVO.job_kind];
			charNameText.text = a_fieldMapUnitVO.unitName;
			// The gauges are painted from the current values first. The subscriptions then keep
			// them in step with later changes until ClearSlot disposes them.
			UpdateHp(_fieldMapUnitVO.Hp.Value);
			UpdateMp(_fieldMapUnitVO.Mp.Value);
			_hpDisposable = _fieldMapUnitVO.Hp.Subscribe((int hp) => UpdateHp(hp));
			_mpDisposable = _fieldMapUnitVO.Mp.Subscribe((int mp) => UpdateMp(mp));
			// ClearSlot hid both tags, so own units show neither. Other units show one of the two,
			// depending on the saved rentalUnitIsFriend flag.
			if (!a_fieldMapUnitVO.isOwnUnit)
			{
				bool rentalUnitIsFriend = SavableSingleton<SaveData>.Instance.rentalUnitIsFriend;
				friendTagGO.SetActive(rentalUnitIsFriend);
				helperTagGO.SetActive(!rentalUnitIsFriend);
			}
		}

		public void SetSlotNo(int i)
		{
			Debug.logger.Log("Face.SetSlotNo:" + i);
			_slotNo = i;
		}

		private void UpdateHp(int hp)
		{
			Image component = hpGaugeGO.GetComponent<Image>();
			Image component2 = mpGaugeGO.GetComponent<Image>();
			// Fill is the HP fraction; for example, hp 30 of maxHp 120 gives 0.25.
			component.fillAmount = (float)hp / (float)_fieldMapUnitVO.maxHp;
			hpText.text = hp.ToString();
			// At zero HP the face, back and both gauges are dimmed, so the MP gauge color is also
			// decided here rather than in UpdateMp. Any positive HP restores all of them,
			// overriding the face color that InitSlot set.
			if (hp <= 0)
			{
				hpText.color = Utils.ConvertHexToColor(0xFF414EFFu);
				faceImage.color = Utils.ConvertHexToColor(0x4C4C4CFFu);
				backImage.color = Color.gray;
				component.color = _hpOrgColor * Color.gray;
				component2.color = _mpOrgColor * Color.gray;
			}
			else
			{
				hpText.color = Color.white;
				faceImage.color = Color.white;
				backImage.color = Color.white;
				component.color = _hpOrgColor;
				component2.color = _mpOrgColor;
			}
		}

		private void UpdateMp(int mp)
		{
			// For example, mp 10 of maxMp 50 gives 0.2, which is below 0.25, so the text takes the
			// warning color. A fraction of 0.25 or above stays white.
			float num = (float)mp / (float)_fieldMapUnitVO.maxMp;
			mpGaugeGO.GetComponent<Image>().fillAmount = num;
			mpText.text = mp.ToString();
			mpText.color = ((!(num < 0.25f)) ? Color.white : Utils.ConvertHexToColor(0xFF414EFFu));
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			DisposeSubscription();
			// Long press: the timer fires once after the hold threshold. The detail screen opens
			// only if, at that moment, the slot has a unit, the faces are in long-press mode and
			// the field carrier isn't locked. Pointer up, a new press or OnDisable dispose the
			// timer first, which cancels the press.
			_pointerDownSubscription = Observable.Timer(TimeSpan.FromSeconds(LongTap.DEFAULT_HOLD_ON_THRESHOLD)).First().Where((long _) => fieldMapUnitVO != null)
				.Where((long _) => ignoreDragEvent)
				.Where((long _) => !_soloBattleField.IsLockFieldCarrier())
				.Subscribe(delegate
				{
					OpenUnitDetail();
				}, () =>
				{
					DisposeSubscription();
				});
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			DisposeSubscription();
		}

		public void OnBeginDrag(PointerEventData pointerEventData)
		{
			// A drag starts only for an occupied slot other than slot 0 while drag mode is on. The
			// face fades to half alpha while its ghost is dragged.
			if (_fieldMapUnitVO != null && !ignoreDragEvent && slotNo != 0)
			{
				Debug.logger.LogWarning("SoloBattle.Face", "OnBeginDrag");
				SetUIAlpha(0.5f);
				// Destroys any earlier ghost so that only one follows the pointer.
				ClearDraggingObject();
				_draggingObject = CreateDragObject(_fieldMapUnitVO.job_kind);
				SetPosition(pointerEventData);
			}
		}

		public void OnDrag(PointerEventData pointerEventData)
		{
			if (_fieldMapUnitVO != null && !ignoreDragEvent && slotNo != 0)
			{
				SetPosition(pointerEventData);
			}
		}

		public void OnEndDrag(PointerEventData pointerEventData)
		{
			// Runs without the checks of OnBeginDrag, so alpha is restored and any ghost is
			// removed however the drag began.
			Debug.logger.LogWarning("SoloBattle.Face", "OnEndDrag");
			SetUIAlpha(1f);
			ClearDraggingObject();
		}

		public void OnDrop(PointerEventData eventData)
		{
			if (ignoreDragEvent)
			{
				return;
			}
			// pointerDrag is the face being dragged. src holds this face, the one dropped on,
			// which may be empty.
			Face component = eventData.pointerDrag.GetComponent<Face>();
			Face src = this;
			if (!(component == null) && component.fieldMapUnitVO != null)
			{
				// Slot 0 can't take part in a swap.
				if (component.slotNo == 0 || src.slotNo == 0)
				{
					failureSE.PlaySE();
					return;
				}
				// Swaps within slots 0–4 are refused. For example, slot 2 onto slot 3 gives party
				// 0 for both and fails, while slot 3 onto slot 6 (parties 0 and 1) goes through.
				if (GetPartyNo(component.slotNo) == 0 && GetPartyNo(src.slotNo) == 0)
				{
					failureSE.PlaySE();
					return;
				}
				Debug.logger.LogWarning("SoloBattle.Face", "OnDrop, src.unitName:" + component.GetUnitName() + " dst.unitName:" + GetUnitName());
				// The dragged face's slot and unit come first, then this face's slot and unit,
				// which may be null.
				ChangeUnit(component.slotNo, component.fieldMapUnitVO, src.slotNo, src._fieldMapUnitVO);
				successSE.PlaySE();
				// Clears the highlight set by OnPointerEnter.
				src.OnPointerExit(null);
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			// Highlights only during an active drag coming from another face. The same party-0
			// rule as OnDrop plays the failure sound instead of highlighting.
			if (slotNo != 0 && !(_draggingObject == null) && !(eventData.pointerDrag == null))
			{
				Face component = eventData.pointerDrag.GetComponent<Face>();
				if (!(component == null) && component.slotNo != slotNo)
				{
					if (GetPartyNo(component.slotNo) == 0 && GetPartyNo(slotNo) == 0)
					{
						failureSE.PlaySE();
						return;
					}
					selectFrameGO.SetActive(true);
					cursorSE.PlaySE();
				}
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			selectFrameGO.SetActive(false);
		}

		private void SetPosition(PointerEventData pointerEventData)
		{
			// Converts the pointer's screen position into local coordinates of the battle field
			// rectangle, the ghost's parent, using the menu camera.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_soloBattleFieldRT, pointerEventData.position, _menuCamera, out Vector2 localPoint);
			_draggingObjectRT.anchoredPosition = localPoint;
		}

		private GameObject CreateDragObject(int job_kind)
		{
			Debug.logger.LogWarning("SoloBattle.Face", "CreateDragObject");
			GameObject gameObject = UnityEngine.Object.Instantiate(DraggingFaceIconPrefab);
			gameObject.name = "Dragging Object";
			// Parenting without keeping the world position puts the ghost in the field's local
			// space, where SetPosition writes. Making it the last sibling draws it above the
			// slots.
			gameObject.transform.SetParent(_soloBattleField.transform, worldPositionStays: false);
			gameObject.transform.SetAsLastSibling();
			Image component = gameObject.FindDeep("IconImage", true).GetComponent<Image>();
			component.sprite = faceImage.sprite;
			// Mirrors the dimmed look of a unit at zero HP.
			component.color = ((_fieldMapUnitVO.Hp.Value > 0) ? Color.white : Utils.ConvertHexToColor(0x4C4C4CFFu));
			Image component2 = gameObject.FindDeep("Frame", true).GetComponent<Image>();
			component2.color = UIConstValues.COLOR_JOB[job_kind];
			Image component3 = gameObject.FindDeep("Back", true).GetComponent<Image>();
			component3.color = ((_fieldMapUnitVO.Hp.Value > 0) ? Color.white : Color.gray);
			// Stored per instance, so SetPosition moves the ghost that this face created.
			_draggingObjectRT = gameObject.GetComponent<RectTransform>();
			return gameObject;
		}

		private static void ClearDraggingObject()
		{
			if (_draggingObject != null)
			{
				UnityEngine.Object.Destroy(_draggingObject);
			}
			_draggingObject = null;
		}

		private string GetUnitName()
		{
			return (_fieldMapUnitVO == null) ? "empty" : _fieldMapUnitVO.unitName;
		}

		private void ChangeUnit(int slotNo1, FieldMapUnitVO unitVO1, int slotNo2, FieldMapUnitVO unitVO2)
		{
			_soloBattleField.ChangeUnit(slotNo1, unitVO1, slotNo2, unitVO2);
		}

		private void SetUIAlpha(float a)
		{
			// Only alpha changes; the RGB tint, including any dimmed colors, is kept.
			Image component = frameImage.GetComponent<Image>();
			Color color = component.color;
			color.a = a;
			component.color = color;
			Image component2 = faceImage.GetComponent<Image>();
			color = component2.color;
			color.a = a;
			component2.color = color;
			Image component3 = hpGaugeGO.GetComponent<Image>();
			color = component3.color;
			color.a = a;
			component3.color = color;
			Image component4 = mpGaugeGO.GetComponent<Image>();
			color = component4.color;
			color.a = a;
			component4.color = color;
		}

		/// <summary>
		/// Slots 0–4 map to party 0, 5–8 to 1, and 9–12 to 2. Anything else, including -1, maps to
		/// -1.
		/// </summary>
		private int GetPartyNo(int no)
		{
			switch (no)
			{
			case 0:
			case 1:
			case 2:
			case 3:
			case 4:
				return 0;
			case 5:
			case 6:
			case 7:
			case 8:
				return 1;
			case 9:
			case 10:
			case 11:
			case 12:
				return 2;
			default:
				return -1;
			}
		}

		private void OpenUnitDetail()
		{
			// The unit to show is matched by this face's unit id among the field party units.
			UnitVO unitVO = App.core.fieldPartyUnitVOs.FirstOrDefault((UnitVO u) => u.id == fieldMapUnitVO.id);
			PartyVO partyVO = App.core.currentPartyVO[0];
			List<UnitVO> list = new List<UnitVO>();
			// The units at party indices 4, 2, 0, 1 and 3 of the first current party, in that
			// order and with missing ones removed, form the list passed to the detail screen. The
			// callback reloads the field scene after the detail screen closes.
			list.Add(GetUnitVO(4));
			list.Add(GetUnitVO(2));
			list.Add(GetUnitVO(0));
			list.Add(GetUnitVO(1));
			list.Add(GetUnitVO(3));
			list.RemoveAll((UnitVO vo) => vo == null);
			UnitDetailSceneController.Load(unitVO, list, delegate
			{
				SoloBattleFieldScene.LoadAfterDetail();
			}, true);
		}

		private UnitVO GetUnitVO(int index)
		{
			PartyVO partyVO = App.core.currentPartyVO[0];
			for (int i = 0; i < partyVO.unit_info.Count; i++)
			{
				Dictionary<string, int> dictionary = partyVO.unit_info[i];
				// Returns the first entry with the given unit_index whose unit_id matches a field
				// party unit, or null if none does.
				if (dictionary["unit_index"] == index && dictionary.ContainsKey("unit_id"))
				{
					UnitVO unitVO = App.core.fieldPartyUnitVOs.FirstOrDefault((UnitVO u) => u.id == dictionary["unit_id"]);
					if (unitVO != null)
					{
						return unitVO;
					}
				}
			}
			return null;
		}

		private void DisposeSubscription()
		{
			if (_pointerDownSubscription != null)
			{
				_pointerDownSubscription.Dispose();
				_pointerDownSubscription = null;
			}
		}

		private void OnDisable()
		{
			// Stops a pending long press from opening the detail screen after the face is
			// disabled.
			DisposeSubscription();
		}
	}
}
