/*
 * Manages a unit's twelve active-ability equip slots as a grid of draggable icons. Icons come from
 * saved data, from the equip list itself, or are dragged in from the abilities list, and each
 * placed icon is tracked in a dictionary keyed by client slot index (0–3 skills, 4–7 magic, 8–9
 * level-limited, 10 LB, 11 EX). Initialize must run first, because every placement reads the unit
 * data. When a drag starts, the signal frames of the slots that accept the icon light up. On
 * release, ReleaseDragIconCallBack turns the icon's local position into a slot index and then
 * deletes, snaps or rejects the icon, updates the dictionary, fires the set callback if the
 * dictionary changed, and rebuilds the lock icons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Jalriren.UI;
using System.Linq;
using Jalriren.VO;



namespace Jalriren.SceneController
{
	public class EquipActiveAbilitiesList : MonoBehaviour
	{
		[SerializeField]
		GameObject _activeDragIconPrefab;
		[SerializeField]
		GameObject _lockSkilIconPrefab;
		[SerializeField]
		Sound.SEContainer skillSelectSE;
		[SerializeField]
		Sound.SEContainer cancelSE;

		/// <summary>
		/// Slots fill each column top to bottom and then move right, so slot i sits in column i / 2
		/// and row i % 2.
		/// </summary>
		const int SLOTS_U = 6;
		const int SLOTS_V = 2;  //2列になるように並べる
		const float SLOT_WIDTH = 100.0f; //スロット幅、横96ピクセル + 空き４ピクセル
		const float SPACE_X = 6.0f;   //スロット間のX空き
		const float SLOT_HEIGHT = 100.0f;   //スロット高さ、縦96ピクセル + 空き4ピクセル
		const float SPACE_Y = 6.0f; //スロット間のY空き

		/// <summary>
		/// The skill group and the magic group each have four slots; unit limits below this are
		/// shown as lock icons on the free slots.
		/// </summary>
		const int SKILL_MAX_COUNT = 4;
		const int SLOT_INDEX_SC_START = 0;
		const int SLOT_INDEX_SC_END = 3;
		const int SLOT_INDEX_MC_START = 4;
		const int SLOT_INDEX_MC_END = 7;
		const int SLOT_INDEX_LIMIT_S = 8;
		const int SLOT_INDEX_LIMIT_M = 9;
		const int SLOT_INDEX_LB = 10;
		const int SLOT_INDEX_EX = 11;
		const float PADDING = 3.0f;

		/// <summary>
		/// Drop bounds are measured from the list's top-left corner: x runs right from 0 to 636 and
		/// y runs down from 0 to -206. A release on or beyond any bound deletes the icon.
		/// </summary>
		const float _scLeftDeleteJudgePosX = 0.0f;
		const float _scRightDeleteJudgePosX = 636.0f;
		const float _scTopDeleteJudgePosY = 0.0f;
		const float _scBottomDeleteJudgePosY = -206.0f;

		/// <summary>
		/// Maps a client slot index to the icon placed there. Icons dragged from the abilities list
		/// join only on a valid drop, and lock icons are never added.
		/// </summary>
		Dictionary<int, ActiveAbilityDragIcon> _equipActiveAbilityIconDictionary = new Dictionary<int, ActiveAbilityDragIcon>();
		/// <summary>
		/// Holds one highlight frame per slot, and the array index equals the slot index.
		/// </summary>
		GameObject[] _signalFrameGOs = new GameObject[12];
		VO.UnitVO _unitVO;
		Action _onSkillIconSetCallBack;

		GameObject _equipsListGO;

		Vector2 skillListSize
		{
			get
			{
				return this.GetRectTransform().sizeDelta;
			}
		}
		public Dictionary<int, ActiveAbilityDragIcon> equipActiveAbilityIconDictionary
		{
			get
			{
				return _equipActiveAbilityIconDictionary;
			}
		}
		/// <summary>
		/// Fills empty entries lazily by searching for children named SignalFrame0 to
		/// SignalFrame11, so a frame that is not found is searched for again on every access.
		/// </summary>
		GameObject[] signalFrameGOs
		{
			get
			{
				for (int i = 0; i < _signalFrameGOs.Length; i++)
				{
					if (_signalFrameGOs[i] == null)
					{
						_signalFrameGOs[i] = transform.FindDeep("SignalFrame" + i);
					}
				}
				return _signalFrameGOs;
			}
		}
		/// <summary>
		/// Common parent for all drag and lock icons, found by name on first use and then cached.
		/// </summary>
		GameObject equipsListGO
		{
			get
			{
				if (_equipsListGO == null)
					_equipsListGO = transform.FindDeep("List");

				return _equipsListGO;
			}
		}

		/// <summary>
		/// Must be called before any icon is created or released, since those paths read _unitVO
		/// and invoke the callback.
		/// </summary>
		public void Initialize (VO.UnitVO unitVO, Action onSkillIconSetCallBack)
		{
			_unitVO = unitVO;
			_onSkillIconSetCallBack = onSkillIconSetCallBack;
		}

		/// <summary>
		/// Places an icon for an ability already saved on the server, converting its server slot
		/// number to a client slot first; the indexer replaces any existing dictionary entry for
		/// that slot.
		/// </summary>
		public void InstantiateIconInEquipListFirst(ActiveAbilityVO activeAbilityVO, Texture2D iconTexture, Scenes.ExpeditionMenu.Battle.SkillIconAsset skillIconAsset)
		{
			var dragIcon = (Instantiate(_activeDragIconPrefab) as GameObject).transform;
			int slotIndex = ConvertServerSlotIndexToClientSlotIndex(activeAbilityVO.index);
			dragIcon.SetParent(equipsListGO.transform, false);
			dragIcon.localPosition = new Vector3(ConvertSlotIndexToLocalPosX(slotIndex), ConvertSlotIndexToLocalPosY(slotIndex), 0.0f);
			var dragIconScript = dragIcon.GetComponent<ActiveAbilityDragIcon>();
			_equipActiveAbilityIconDictionary[slotIndex] = dragIconScript;
			bool selectable = _unitVO.AbleToSetActiveAbilityCheck(activeAbilityVO);
			dragIconScript.SetData(activeAbilityVO, iconTexture, skillIconAsset, selectable, slotIndex);
			dragIconScript.SetDragIcon(() => SetVibrationFrameActive(dragIconScript),
				() => { ReleaseDragIconCallBack(dragIcon); });
		}

		/// <summary>
		/// Same as InstantiateIconInEquipListFirst, except that slotIndex is already a client
		/// index.
		/// </summary>
		public void InstantiateIconInEquipList(ActiveAbilityVO activeAbilityVO, int slotIndex, Texture2D iconTexture, Scenes.ExpeditionMenu.Battle.SkillIconAsset skillIconAsset)
		{
			var dragIcon = (Instantiate(_activeDragIconPrefab) as GameObject).transform;
			dragIcon.SetParent(equipsListGO.transform, false);
			dragIcon.localPosition = new Vector3(ConvertSlotIndexToLocalPosX(slotIndex), ConvertSlotIndexToLocalPosY(slotIndex), 0.0f);
			var dragIconScript = dragIcon.GetComponent<ActiveAbilityDragIcon>();
			_equipActiveAbilityIconDictionary[slotIndex] = dragIconScript;
			bool selectable = _unitVO.AbleToSetActiveAbilityCheck(activeAbilityVO);
			dragIconScript.SetData(activeAbilityVO, iconTexture, skillIconAsset, selectable, slotIndex);
			dragIconScript.SetDragIcon(() => SetVibrationFrameActive(dragIconScript),
				() => { ReleaseDragIconCallBack(dragIcon); });
		}

		/// <summary>
		/// The icon starts with slot -1 and no dictionary entry until a release places it. The
		/// given scroll views are disabled during the drag and re-enabled on release, so they do
		/// not scroll under the finger.
		/// </summary>
		public void InstantiateIconFromActivesList(float screenPosX, float screenPosY, ActiveAbilityVO activeAbilityVO, Texture2D iconTexture, Scenes.ExpeditionMenu.Battle.SkillIconAsset skillIconAsset, List<ScrollRect> scrollRects)
		{
			var dragIcon = (Instantiate(_activeDragIconPrefab) as GameObject).transform;
			dragIcon.SetParent(equipsListGO.transform, false);
			var dragIconScript = dragIcon.GetComponent<ActiveAbilityDragIcon>();
			bool selectable = _unitVO.AbleToSetActiveAbilityCheck(activeAbilityVO);
			dragIconScript.SetData(activeAbilityVO, iconTexture, skillIconAsset, selectable, -1);
			dragIconScript.SetDragIcon(
				() =>
				{
					SetVibrationFrameActive(dragIconScript);
					foreach (var scrollRect in scrollRects)
					{
						scrollRect.enabled = false;
					}
				},
				() =>
				{
					ReleaseDragIconCallBack(dragIcon);
					foreach (var scrollRect in scrollRects)
					{
						scrollRect.enabled = true;
					}
				}, true);
			dragIconScript.SetUIPosFromScreenPos(new Vector2(screenPosX, screenPosY));
		}

		public void InstantiateSkillLockIcons()
		{
			// Old lock icons are removed first so that repeated calls do not stack them.
			DestroySkillLockIcon();
			// Locks the highest free skill slots first and skips occupied ones. Example: with
			// skill_limit_count 2 and slot 3 occupied, locks go on slots 2 and 1.
			int lockCount = SKILL_MAX_COUNT - _unitVO.skill_limit_count;
			int instActiveCount = 0;
			for (int i = SLOT_INDEX_SC_END; i >= SLOT_INDEX_SC_START; i--)
			{
				if (lockCount == instActiveCount)
				{
					break;
				}
				if (_equipActiveAbilityIconDictionary.Keys.Contains(i))
				{
					continue;
				}
				var lockIcon = (Instantiate(_lockSkilIconPrefab) as GameObject).transform;
				lockIcon.name = "SkillLockIcon";
				lockIcon.SetParent(equipsListGO.transform, false);
				lockIcon.localPosition = new Vector2(ConvertSlotIndexToLocalPosX(i), ConvertSlotIndexToLocalPosY(i));
				instActiveCount++;
			}
			// Same walk for the magic slots, from 7 down to 4.
			lockCount = SKILL_MAX_COUNT - _unitVO.magic_limit_count;
			instActiveCount = 0;
			for (int i = SLOT_INDEX_MC_END; i >= SLOT_INDEX_MC_START; i--)
			{
				if (lockCount == instActiveCount)
				{
					break;
				}
				if (_equipActiveAbilityIconDictionary.Keys.Contains(i))
				{
					continue;
				}
				var lockIcon = (Instantiate(_lockSkilIconPrefab) as GameObject).transform;
				lockIcon.name = "SkillLockIcon";
				lockIcon.SetParent(equipsListGO.transform, false);
				lockIcon.localPosition = new Vector2(ConvertSlotIndexToLocalPosX(i), ConvertSlotIndexToLocalPosY(i));
				instActiveCount++;
			}
		}

		public void ReleaseDragIconCallBack(Transform dragIcon)
		{
			var activeIconScript = dragIcon.GetComponent<ActiveAbilityDragIcon>();
			SetVibrationFrameNonActive();
			Vector3 magicIconLocalPos = dragIcon.transform.localPosition;
			// localPosY holds the horizontal distance from the list's left edge, and localPosX
			// holds the vertical offset from its top edge, negative downward; both are used that
			// way below.
			float localPosY = magicIconLocalPos.x + skillListSize.x / 2.0f;
			float localPosX = dragIcon.transform.localPosition.y - skillListSize.y / 2.0f;

			bool deleteFlg = false;
			if (localPosY <= _scLeftDeleteJudgePosX || _scRightDeleteJudgePosX <= localPosY)
				deleteFlg = true;
			if (localPosX >= _scTopDeleteJudgePosY || _scBottomDeleteJudgePosY >= localPosX)
				deleteFlg = true;

			// アイコンがどこのスロットに属しているのか
			int slotIndex = ((int)Mathf.Floor(localPosY / (SLOT_WIDTH + SPACE_X))) * SLOTS_V + ((int)Mathf.Floor(-localPosX / (SLOT_HEIGHT + SPACE_Y)));

			// アイコンが属しているスロットのX座標
			var iconPosX = ConvertSlotIndexToLocalPosX(slotIndex);
			// slotIndex above is column × 2 + row. Example: a drop 250 from the left and 150 below
			// the top gives floor(250/106)×2 + floor(150/106) = 4 + 1 = slot 5.
			var iconPosY = ConvertSlotIndexToLocalPosY(slotIndex);
			bool releaseFlg = false;
			// Dropped outside the list: the icon loses its slot if it had one, and the cancel
			// sound plays only in that case.
			if (deleteFlg)
			{
				if (_equipActiveAbilityIconDictionary.Values.Contains(activeIconScript))
				{
					_equipActiveAbilityIconDictionary.Remove(_equipActiveAbilityIconDictionary.First(dic => dic.Value == activeIconScript).Key);
					cancelSE.PlaySE();
					releaseFlg = true;
				}
				activeIconScript.ShrinkAndDestroy();
			}
			else if (AbleToSetIconToSlot(activeIconScript, slotIndex))
			{
				// The slot accepts the ability but the unit cannot use it, so the icon is removed
				// and a notice is shown.
				if (!_unitVO.AbleToSetActiveAbilityCheck(activeIconScript.activeAbilityVO))
				{
					if (_equipActiveAbilityIconDictionary.Values.Contains(activeIconScript))
					{
						_equipActiveAbilityIconDictionary.Remove(_equipActiveAbilityIconDictionary.First(dic => dic.Value == activeIconScript).Key);
						releaseFlg = true;
					}
					activeIconScript.ShrinkAndDestroy();
					WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "「" + _unitVO.job_name + "」はこの技・術を使用することができません", null, "閉じる"));
				}
				else
				{
					skillSelectSE.PlaySE();
					// Set when the icon is released back onto its own slot; then only the position
					// is snapped and the callback is not invoked.
					bool judgeSameSlot = false;
					if (_equipActiveAbilityIconDictionary.Values.Contains(activeIconScript))
					{
						if (_equipActiveAbilityIconDictionary.First(dic => dic.Value == activeIconScript).Key == slotIndex)
							judgeSameSlot = true;
					}
					if (!judgeSameSlot)
					{
						if (_equipActiveAbilityIconDictionary.Values.Contains(activeIconScript))
							_equipActiveAbilityIconDictionary.Remove(_equipActiveAbilityIconDictionary.First(dic => dic.Value == activeIconScript).Key);
						// An icon already in the target slot is destroyed and replaced, while the
						// dragged icon's old slot becomes empty, so this is a replace, not a swap.
						if (_equipActiveAbilityIconDictionary.Keys.Contains(slotIndex) && activeIconScript != _equipActiveAbilityIconDictionary[slotIndex])
						{
							_equipActiveAbilityIconDictionary[slotIndex].ShrinkAndDestroy();
						}
						_equipActiveAbilityIconDictionary[slotIndex] = activeIconScript;
						releaseFlg = true;
					}
					dragIcon.localPosition = new Vector3(iconPosX, iconPosY, 0.0f);
				}
			}
			else
			{
				// The slot rejects the icon: an equipped icon is unequipped, and in every case the
				// icon is destroyed.
				if (_equipActiveAbilityIconDictionary.Values.Contains(activeIconScript))
				{
					_equipActiveAbilityIconDictionary.Remove(_equipActiveAbilityIconDictionary.First(dic => dic.Value == activeIconScript).Key);
					releaseFlg = true;
				}
				cancelSE.PlaySE();
				activeIconScript.ShrinkAndDestroy();
			}

			// Fires only when the dictionary changed.
			if (releaseFlg)
			{
				_onSkillIconSetCallBack();
			}
			// Rebuilt on every release, since the set of occupied slots may have changed.
			InstantiateSkillLockIcons();
		}

		//サーバ保存スロットIDとクライアントで使用するスロットIDを変換・・・（スロットＩＤは左上から右下に向かってプラス１される）
		//↓サーバー側のスロットID→クライアント側で使用するスロットID
		int ConvertServerSlotIndexToClientSlotIndex(int ServerSlotIndex)
		{
			// Server numbers are grouped by tens: 1–4 → 0–3, 11–14 → 4–7, 21–22 → 8–9, 31–32 →
			// 10–11. Example: server 12 → 12 - 1 - 6 = 5.
			if (ServerSlotIndex <= 10)
			{
				return ServerSlotIndex - 1;
			}
			else if (ServerSlotIndex <= 20)
			{
				return ServerSlotIndex - 1 - 6;
			}
			else if (ServerSlotIndex <= 30)
			{
				return ServerSlotIndex - 1 - 12; 
			}
			else
			{
				return ServerSlotIndex - 1 - 20;
			}
		}
		public int ConvertClientSlotIndexToServerSlotIndex(int ClientSlotIndex)
		{
			// Inverse of the server-to-client mapping. Example: client 9 → 9 + 1 + 12 = 22.
			if (ClientSlotIndex <= SLOT_INDEX_SC_END)
			{
				return ClientSlotIndex + 1;
			}
			else if (ClientSlotIndex <= SLOT_INDEX_MC_END)
			{
				return ClientSlotIndex + 1 + 6;
			}
			else if (ClientSlotIndex <= SLOT_INDEX_LIMIT_M)
			{
				return ClientSlotIndex + 1 + 12;
			}
			else
			{
				return ClientSlotIndex + 1 + 20;
			}
		}

		//指定スロットにアイテムアイコンをセットすることができるか？
		bool AbleToSetIconToSlot(ActiveAbilityDragIcon dragIcon, int slotIndex)
		{
			// Esoteric abilities pass only the LB and EX checks, which test charge type alone.
			bool esoFlg = dragIcon.activeAbilityVO.esoterica;
			if (!esoFlg &&
				((dragIcon.activeAbilityVO.magic_flg && SLOT_INDEX_MC_START <= slotIndex && slotIndex <= SLOT_INDEX_MC_END)
					|| (!dragIcon.activeAbilityVO.magic_flg && SLOT_INDEX_SC_START <= slotIndex && slotIndex <= SLOT_INDEX_SC_END)))
			{
				// An icon that is already equipped in a normal slot may move within its group,
				// since moving does not change the count.
				if (_equipActiveAbilityIconDictionary.Any(dic => dic.Value == dragIcon && dic.Key <= SLOT_INDEX_MC_END))
				{
					return true;
				}
				if (dragIcon.activeAbilityVO.magic_flg)
				{
					// When the magic group is full, a drop still succeeds onto a slot holding
					// magic, since that ability is replaced and the count stays the same. Example:
					// with magic_limit_count 2 and two magic equipped, only those two slots accept
					// the icon.
					if (_equipActiveAbilityIconDictionary.Count(dic => dic.Value.activeAbilityVO.magic_flg && dic.Key <= SLOT_INDEX_MC_END) >= _unitVO.magic_limit_count)
					{
						if (_equipActiveAbilityIconDictionary.Keys.Contains(slotIndex) && _equipActiveAbilityIconDictionary[slotIndex].activeAbilityVO.magic_flg)
						{
							return true;
						}
						return false;
					}
					return true;
				}
				//技の場合
				if (_equipActiveAbilityIconDictionary.Count(dic => !(dic.Value.activeAbilityVO.magic_flg) && dic.Key <= SLOT_INDEX_MC_END) >= _unitVO.skill_limit_count)
				{
					if (_equipActiveAbilityIconDictionary.Keys.Contains(slotIndex) && !_equipActiveAbilityIconDictionary[slotIndex].activeAbilityVO.magic_flg)
					{
						return true;
					}
					return false;
				}
				return true;
			}
			else if (!esoFlg && slotIndex == SLOT_INDEX_LIMIT_S && dragIcon.activeAbilityVO.level >= ActiveAbilityDef.min_level_of_limited_slot[0])
			{
				return true;
			}
			else if (!esoFlg && slotIndex == SLOT_INDEX_LIMIT_M && dragIcon.activeAbilityVO.level >= ActiveAbilityDef.min_level_of_limited_slot[1])
			{
				return true;
			}
			else if (slotIndex == SLOT_INDEX_LB)
			{
				if (dragIcon.activeAbilityVO.charge_type == (int) ActiveAbilityDef.CHARGE_TYPE.LB)
				{
					return true;
				}
			}
			else if (slotIndex == SLOT_INDEX_EX)
			{
				if (dragIcon.activeAbilityVO.charge_type == (int)ActiveAbilityDef.CHARGE_TYPE.Immediately)
				{
					return true;
				}
			}
			// Any other slot index, including -1 or cells past 11, is rejected.
			return false;
		}

		void SetVibrationFrameActive(ActiveAbilityDragIcon dragIcon)
		{
			// Frame i is lit when slot i would accept the icon, so the highlight follows the same
			// slot rules that are checked on release.
			int length = signalFrameGOs.Length;
			for (int i = 0; i < length; i++)
			{
				signalFrameGOs[i].GetComponent<Image>().enabled = AbleToSetIconToSlot(dragIcon, i);
			}
		}

		public void SetVibrationFrameNonActive()
		{
			int length = signalFrameGOs.Length;
			for (int i = 0; i < length; i++)
			{
				signalFrameGOs[i].GetComponent<Image>().enabled = false;
			}
		}

		/// <summary>
		/// Returns the first unoccupied slot of the skill (0–3) or magic (4–7) group, or -1 when
		/// all four are taken. Lock icons are not in the dictionary, so a locked slot counts as
		/// empty here.
		/// </summary>
		public int GetEmptySlotIndex(bool magicFlg)
		{
			int targetSlotIndex = -1;
			int startSlotIndex = (!magicFlg) ? SLOT_INDEX_SC_START : SLOT_INDEX_MC_START;
			for (int slotIndex = startSlotIndex; slotIndex <= startSlotIndex + (SKILL_MAX_COUNT-1); slotIndex++)
			{
				if (!_equipActiveAbilityIconDictionary.Keys.Contains(slotIndex))
				{
					targetSlotIndex = slotIndex;
					break;
				}
			}
			return targetSlotIndex;
		}

		//スロット番号を左辺からの位置に変換
		float ConvertSlotIndexToLocalPosX(int slotIndex)
		{
			// Gives the x of the slot centre in list-local coordinates, with the origin at the
			// list centre. Example: slot 5 is in column 2, so x = 3 + 212 + 50 - width/2 = 265 -
			// width/2.
			return PADDING + (int)(slotIndex / SLOTS_V) * (SLOT_WIDTH + SPACE_X) + SLOT_WIDTH / 2.0f - skillListSize.x / 2.0f;
		}
		//スロット番号を上辺からの位置に変換
		float ConvertSlotIndexToLocalPosY(int slotIndex)
		{
			// Row 0 is the top row. Slot 5 is in row 1, so y = -106 - 50 + height/2 = height/2 -
			// 156.
			return -((float)(slotIndex % SLOTS_V)) * (SLOT_HEIGHT + SPACE_Y) - SLOT_HEIGHT / 2.0f + skillListSize.y / 2.0f;
		}

		//装備スロットのスキルロックアイコンを削除
		void DestroySkillLockIcon()
		{
			// Lock icons are told apart from drag icons only by the name given to them when they
			// were created.
			foreach (Transform activeIcon in equipsListGO.transform)
			{
				if (activeIcon.name == "SkillLockIcon")
				{
					Destroy(activeIcon.gameObject);
				}
			}
		}

		public void DestroyAllEquipIcon()
		{
			// Destroys every child of the list, lock icons included; the dictionary is not touched
			// here.
			foreach (Transform activeIcon in equipsListGO.transform)
			{
				Destroy(activeIcon.gameObject);
			}
		}

		public void Dispose()
		{
			// The slot dictionary is cleared as well as the icons destroyed, so no entry is left
			// pointing at a destroyed icon.
			_equipActiveAbilityIconDictionary.Clear();
			DestroyAllEquipIcon();
		}
	}
}
