/*
 * Shows one party slot's unit on the battle screen: its portrait, HP and MP gauges with numbers,
 * job colour, buff icons, and an action gauge with a dark overlay. Initialize binds a unit after
 * ClearSlot has reset the slot and released the previous buff frame's subscription, and Update
 * then redraws everything from unitInfo every frame. A press and release on a unit whose party
 * index is not 0 plays a sound and reports the unit through FaceManager.OnClickFace. Dragging from
 * one non-zero slot and dropping on another builds a floating icon under the battle canvas and
 * asks BattleUIManager to swap the two slots' units.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;
using Jalriren.Battle.Unit;
using Jalriren.Sound;
using Jalriren.VO;

namespace Jalriren.Battle.UI
{
public class Face : MonoBehaviour, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IDragHandler
												 , UnityEngine.EventSystems.IEndDragHandler
												 , UnityEngine.EventSystems.IPointerDownHandler
												 , UnityEngine.EventSystems.IPointerUpHandler
												 , UnityEngine.EventSystems.IDropHandler   // ドロップ先の必須ハンドラー
{
	private const int SKILL_NAME_LIMIT_LENGTH = 7; // 7文字分表示される(8文字以上は先頭7文字に...)

	public PlayerBattleUnitInfo unitInfo { get; private set; }

	public GameObject skillPanel;

	public Image	iconFrame;
	public RawImage iconSelectedFrame;	// 選択中を表す枠
	public RawImage iconUnselectedFrame;// 未選択を表す枠
	public Image	faceImage;
	public Image	hpGauge;
	public Text 	hpText;
	public Image	mpGauge;
	public Text 	mpText;
    [SerializeField]
    RawImage colorFrame;
	public GameObject buffIconParentGO;			// バフ
	public GameObject debuffIconParentGO;		// デバフ
	public Image	 flushImage;		// 時延
	public GameObject deathMarkGO;		// 停止
	public Image	 skillGauge;		// 時流
	public Text 	 skillName;			// 「スキル名」部分
	public Text 	 charaName;			// キャラの名
	public Image	 charaBg;			// パーティ待機中のキャラ画像のフレーム

	/// <summary>
	/// Stays -1 until SetSlotNo is called; FaceManager numbers slots by their array index, and slot
	/// 0 can neither start a drag nor accept a drop.
	/// </summary>
	int _slotNo = -1;
	public int slotNo { get { return _slotNo; } }
	public void SetSlotNo(int i)
	{
        Debug.logger.Log("Face.SetSlotNo:" + i);
		_slotNo = i;
	}

	FaceManager _faceManager;
	Vector3 _origPos;	// selectedで座標がずれて、元に戻せなくなるので、保存しておく
	GoTweenConfig _flushConfig;
	GameObject _draggingObject;

	void Awake()
	{
		_flushConfig = new GoTweenConfig();
		_flushConfig.colorProp("color", Color.white, false);
		// Captured in Awake, before selection can move the card, so deselecting returns it to its
		// layout position.
		_origPos = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
	}

	bool _selected = false;
	public bool selected
	{
		get	{ return _selected; }
		set {
				// Equal values return early, so repeated assignments don't rewrite the frames or
				// the position.
				if (_selected == value)
					return;
				_selected = value;
				if (_selected)
				{
					iconSelectedFrame.gameObject.SetActive(true);	// 選択中を表す枠を表示
					iconUnselectedFrame.gameObject.SetActive(false);

					// The offset is taken from _origPos rather than the current position, so
					// selecting again never stacks more than 10 units of lift.
					transform.localPosition = new Vector3(_origPos.x, _origPos.y+10, _origPos.z);	// 選択された時、カードを少し上にずらす
				}
				else
				{
					iconSelectedFrame.gameObject.SetActive(false);
					iconUnselectedFrame.gameObject.SetActive(true);

					transform.localPosition = _origPos;
				}
			}
	}

	BattleBuffFrame _buffFrame;

	public void Initialize	(FaceManager faceManager, PlayerBattleUnitInfo a_unitInfo)
	{
		_faceManager = faceManager;

		// ClearSlot runs before the null check, so passing null leaves a greyed, empty slot with
		// unitInfo null, which Update and the pointer handlers then ignore.
		ClearSlot();

		if (a_unitInfo == null)
			return;

		unitInfo = a_unitInfo;

		selected = false;
		// Party index 0 marks the unit fighting now, which gets no overlay; waiting units show it.
		if (unitInfo.current_party_index == 0)
        {
            flushImage.gameObject.SetActive(false);
        }
        else
        {
            flushImage.gameObject.SetActive(true);
        }

		_buffFrame = new BattleBuffFrame(faceManager.buffIconAsset, buffIconParentGO, debuffIconParentGO);
		// フェイス画像		
		faceImage.sprite	= faceManager.faceIcons.GetShikihimeSprite(unitInfo.face_name);
		faceImage.color		= Color.white;
		// The float cast keeps the ratio fractional: 30 of 120 HP fills a quarter of the gauge.
		hpGauge.fillAmount = unitInfo.real_hp / (float)unitInfo.max_hp;
		mpGauge.fillAmount = unitInfo.real_mp / (float)unitInfo.max_mp;
		charaName.text = a_unitInfo.name;					// キャラ名
		// The buff frame's handler is added here, and ClearSlot and Dispose remove it when they
		// drop the frame.
		unitInfo.OnBuffNotify += _buffFrame.BuffNotify;

		colorFrame.color = UIConstValues.COLOR_JOB[a_unitInfo.job_kind];	// キャラのジョブカラー

		SetSkillAndTarget(string.Empty);						// ターゲット表示を消去
	}

	/// <summary>
	/// Resets the slot to its empty look: grey portrait and frame, full gauges, blank texts and a
	/// hidden overlay.
	/// </summary>
	void ClearSlot()
	{
		skillGauge.fillAmount = 0;
		flushImage.fillAmount = 0;
		SetSkillAndTarget(string.Empty);						// ターゲット表示を消去

		if (_buffFrame != null)
		{
			// The handler has to be removed while unitInfo still points at the old unit, which is
			// why unitInfo is cleared last.
			if (unitInfo != null)
				unitInfo.OnBuffNotify -= _buffFrame.BuffNotify;
			_buffFrame.Dispose();
			_buffFrame = null;
		}

		hpText.text = string.Empty;
		mpText.text = string.Empty;
		// フェイス画像
		hpGauge.fillAmount = 1f;
		mpGauge.fillAmount = 1f;
		faceImage.color = Color.gray;
		faceImage.sprite = null;

		colorFrame.color = Color.gray;

		charaName.text = string.Empty;

        flushImage.gameObject.SetActive(false);

		unitInfo = null;
	}

	/// <summary>
	/// Unlike ClearSlot, this also drops the FaceManager reference and leaves gauges and colours as
	/// they were.
	/// </summary>
	public void Dispose()
	{
		SetSkillAndTarget(string.Empty);						// ターゲット表示を消去

		if (_buffFrame != null)
		{
			if (unitInfo != null)
				unitInfo.OnBuffNotify -= _buffFrame.BuffNotify;
			_buffFrame.Dispose();
			_buffFrame = null;
		}

		_faceManager = null;
		faceImage.sprite = null;
		charaName.text = string.Empty;
		unitInfo = null;
	}

	void Update()
	{
		if (unitInfo == null)
			return;

		// A dead unit's buff icons are cleared every frame instead of being updated.
		if (_buffFrame != null)
		{
			if (unitInfo.alive)
			{
				_buffFrame.Update();
			}
			else
			{
				_buffFrame.Clear();
			}
		}

		// 死亡マーク表示制御
		deathMarkGO.SetActive(!unitInfo.alive);

		if (unitInfo.current_party_index == 0) // 戦闘中
		{
			skillGauge.fillAmount = 0;
			flushImage.fillAmount = 0;
			SetSkillAndTarget(string.Empty);						// ターゲット表示を消去
		}
		// パーティ内生存キャラ
		else if (unitInfo.alive)
		{
			// A stunned waiting unit gets a full half-transparent red overlay and an empty gauge.
			if (unitInfo.hasStun)
			{
				skillGauge.fillAmount = 0;
				flushImage.fillAmount = 1;
				flushImage.color = new Color(1, 0, 0, 0.5f);
				SetSkillAndTarget(string.Empty);						// ターゲット表示を消去
			}
			else
			{
				// スキルゲージ描画
				skillGauge.fillAmount = unitInfo.nowATBPercent;		// スキル発動ゲージ
				// The overlay covers what the gauge has not filled: at nowATBPercent 0.3 the gauge
				// shows 0.3 and the dark overlay 0.7.
				flushImage.fillAmount = 1 - unitInfo.nowATBPercent;
				flushImage.color = new Color(0, 0, 0, 0.5f);
			}
		}
		// パーティ内死亡キャラ
		else
		{
			skillGauge.fillAmount = 0;
			flushImage.fillAmount = 0;
			SetSkillAndTarget(string.Empty);
		}

		// HP and MP are refreshed every frame for any bound unit, whatever its party state.
		hpGauge.fillAmount = unitInfo.real_hp / (float)unitInfo.max_hp;
		hpText.text = unitInfo.real_hp.ToString();
		mpGauge.fillAmount = unitInfo.real_mp / (float)unitInfo.max_mp;
		mpText.text = unitInfo.real_mp.ToString();
	}

	/// <summary>
	/// Set only when a press starts on a bound waiting unit, so OnPointerUp reports a click only
	/// for presses that began on such a unit.
	/// </summary>
	bool pressed = false;
	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (unitInfo == null)
			return;
		if (unitInfo.current_party_index == 0) // 戦闘中
			return;
		pressed = true;
	}

	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (pressed)
		{
			_faceManager.tabclickSE.PlaySE();
			_faceManager.OnClickFace(this.unitInfo);
			pressed = false;
		}
	}

	/// <summary>
	/// Tweens the overlay's colour from white back to its current colour over one second, using the
	/// config built in Awake.
	/// </summary>
	public void Flush()
	{
		GoTween aniInfo = Go.@from(flushImage, 1.0f, _flushConfig);
	}
	
	/// <summary>
	/// isActive defaults to false, so the usual call with an empty string also hides the skill
	/// panel.
	/// </summary>
	public void SetSkillAndTarget(string a_skillName, bool isActive = false)
	{
		skillPanel.SetActive(isActive);

		// 最大文字数制限で「…」をつける処理
		int skillNameLength = a_skillName.Length;
		// Only names longer than the limit are cut: a 10-character name keeps its first 7
		// characters and gains "…", while a 7-character name shows unchanged.
		if (a_skillName.Length > SKILL_NAME_LIMIT_LENGTH)
		{
			string name = string.Empty;
			for (int index = 0; index < SKILL_NAME_LIMIT_LENGTH; index++)
			{
				name = name + a_skillName[index];
			}
			name += "…";
			a_skillName = name;
		}
		skillName.text = a_skillName;
	}

	/// <summary>
	/// Converts the pointer's screen position into the battle canvas's local space, using the first
	/// camera named UICamera, and places obj there.
	/// </summary>
	void SetPosition(GameObject obj, UnityEngine.EventSystems.PointerEventData pointerEventData)
	{
		Vector2 position;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(_faceManager.battleUIManager.canvasGO.GetComponent< RectTransform > (), pointerEventData.position,
			System.Linq.Enumerable.FirstOrDefault (Camera.allCameras, (c) => c.name == "UICamera"), out position);
		obj.GetComponent< RectTransform > ().anchoredPosition = position;
	}

	public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData pointerEventData)
	{
		// A drag starts only when swapping is enabled, this slot holds a unit, and it is not slot
		// 0.
		if (!BaseBattle.isEnableSwapUnit)
			return;
		if (this.unitInfo == null)
			return;
		if (this.slotNo == 0)
			return;

		Debug.logger.LogWarning("SoloBattle.Face", "OnBeginDrag");

		_draggingObject = CreateDragObject ();

		// ドラッグ中のオブジェクトを座標に移動する。
		SetPosition (_draggingObject, pointerEventData);
	}

	public void OnDrag(UnityEngine.EventSystems.PointerEventData pointerEventData)
	{
		// The same gates as OnBeginDrag, so only the icon that OnBeginDrag created gets moved.
		if (!BaseBattle.isEnableSwapUnit)
			return;
		if (this.unitInfo == null)
			return;
		if (this.slotNo == 0)
			return;

		SetPosition (_draggingObject, pointerEventData);
	}

	public void OnEndDrag(UnityEngine.EventSystems.PointerEventData pointerEventData)
	{
		// Ending a drag checks only the swap flag before removing the floating icon;
		// ClearDraggingObject tolerates a drag that never created one.
		if (!BaseBattle.isEnableSwapUnit)
			return;
		Debug.logger.LogWarning("SoloBattle.Face", "OnEndDrag");

		ClearDraggingObject ();
	}

	GameObject CreateDragObject()
	{
		Debug.logger.LogWarning("SoloBattle.Face", "CreateDragObject");
		// The white 104-unit square behind the 100-unit portrait leaves a 2-unit border on each
		// side, and as the last sibling it draws above the rest of the canvas.
		var obj = new GameObject ("Dragging Object");
		obj.transform.SetParent (_faceManager.battleUIManager.canvasGO.transform);
		obj.transform.SetAsLastSibling ();
		obj.transform.localScale = Vector3.one;
		var group = obj.AddComponent < CanvasGroup > ();
		group.blocksRaycasts = false;                 // OnDropイベントの取得に必須の設定
		var image = obj.AddComponent < Image > ();
		image.rectTransform.sizeDelta = new Vector2 (104f, 104f);   // iconの大きさ
		image.color = Color.white;                        // iconの色
		var iconGO = new GameObject ("Icon");
		iconGO.transform.SetParent (obj.transform, false);
		var image2 = iconGO.AddComponent < Image > ();
		image2.sprite = this.faceImage.sprite;
		image2.rectTransform.sizeDelta = new Vector2(100f, 100f);   // iconの大きさ
		return obj;
	}

	void ClearDraggingObject()
	{
		if (_draggingObject != null)
			Object.Destroy (_draggingObject);
		_draggingObject = null;
	}

	string GetUnitName()
	{
		// Used only in the drop log, where an empty slot shows as "empty".
		return unitInfo != null ? unitInfo.name : "empty";
	}

	public void OnDrop(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!BaseBattle.isEnableSwapUnit)
			return;
		if (this.slotNo == 0)
			return;

		// OnDrop runs on the face under the pointer, and pointerDrag is the face where the drag
		// began; this target may be an empty slot, so a unit can move into it.
		var src = eventData.pointerDrag.GetComponent < Face > ();
		if (src == null)
			return;
		if (src.slotNo == 0)
			return;

		if (!CheckChangeUnit(src.slotNo, src.unitInfo, this.slotNo, this.unitInfo))
			return;

		Debug.logger.LogWarning("SoloBattle.Face", "OnDrop, src.unitName:" + src.GetUnitName () + " dst.unitName:" + this.GetUnitName ());

		// ドロップしたキャラをパーティに登録しなおし
		this.ChangeUnit(src.slotNo, src.unitInfo, this.slotNo, this.unitInfo);
	}

	/// <summary>
	/// ユニットの交換チェック
	/// </summary>
	bool CheckChangeUnit(int slotNo1, PlayerBattleUnitInfo unitVO1, int slotNo2, PlayerBattleUnitInfo unitVO2)
	{
		return true;
	}

	/// <summary>
	/// ユニットを交換する
	/// </summary>
	void ChangeUnit(int slotNo1, PlayerBattleUnitInfo unitInfo1, int slotNo2, PlayerBattleUnitInfo unitInfo2)
	{
		// The swap is only requested here; this face does not rebind its own unit.
		_faceManager.battleUIManager.SendChangeUnitCmd (slotNo1, unitInfo1, slotNo2, unitInfo2);
	}
}
}
