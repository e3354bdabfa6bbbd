/*
 * Shows a window for swapping the item in one equipment slot of a unit, with the current item on
 * one side and a candidate on the other. The candidate is picked by index from a list. Initialize
 * stores the unit, the list, the current item and the callback, sets the slot title and the tabs,
 * then draws both sides. Each arrow tap moves the index and reruns SetAfterEquipment, which
 * redraws the candidate, the equip button state, the stat differences and the description and
 * enchant lines. The equip button sends the candidate and the unit to the unit proxy; on success
 * it runs the caller's callback and closes the window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.UnitMenu.EquipChangeList;

namespace Jalriren.SceneController
{
	public class EquipChangeWindow : WindowBase
	{

		/// <summary>
		/// Candidates shown one at a time. Initialize replaces this list wholesale, so the empty
		/// list set here exists only until that call.
		/// </summary>
		private List<EquipmentsListItemForChange> _equipmentListItems = new List<EquipmentsListItemForChange>();

		#region Inspectorが持っているプロパティ
		[SerializeField]
		private Texture2D _weaponIconTexture;

		[SerializeField]
		private Texture2D _shieldIconTexture;

		[SerializeField]
		private Texture2D _armorIconTexture;

		[SerializeField]
		private Texture2D _armIconTexture;

		[SerializeField]
		private Texture2D _lowerPartIconTexture;

		[SerializeField]
		private Texture2D _accessoryIconTexture;
		#endregion


		#region コードから設定されるプロパティ
		/// <summary>
		/// Item the unit currently has in this slot. When it is null, SetDetailStatuses treats the
		/// slot as empty and counts every current stat as zero.
		/// </summary>
		private EquipmentVO _currentEquipmentVO;
		private UnitVO _unitVO;
		private Texture2D _unitIconTexture;

		/// <summary>
		/// Count of the candidate list, captured in Initialize; used for the right arrow's
		/// visibility and the right-tap guard.
		/// </summary>
		private int _maxCount;

		/// <summary>今見せているもの</summary>
		private int _selectedIndex;

		/// <summary>
		/// Invoked from the equip request's success callback, before the window closes.
		/// </summary>
		private Action _afterChangeEquipmentCallback;

		private EquipmentIconTextures _equipmentIconTextures;
		#endregion


		#region Inspectorプロパティ
		[SerializeField]
		private UnitFaceIconNonLongTap _selectedUnitFaceIconSimple;

		/// <summary>装備解除の時非表示にしても良し。今はダミーを設定してます。</summary>
		[SerializeField]
		private GameObject _currentEquipmentGO;

		/// <summary>装備解除の時はダミーデータ入れるとして、場合によっては非表示にするかもしれん。</summary>
		[SerializeField]
		private GameObject _afterEquipmentGO;

		/// <summary>「装備を比較」用のキャラの詳細ステータスが入った。</summary>
		[SerializeField]
		private GameObject _compareDetailStatusesGO;

		/// <summary>文字用のGO。</summary>
		[SerializeField]
		private GameObject _cannotEquipTextGO;

		[SerializeField]
		private ColorOutlinedTextButton _equipButton;

		[SerializeField]
		private Text _equipUnitNameText;

		[SerializeField]
		private GameObject _rightArrowGO;

		[SerializeField]
		private GameObject _leftArrowGO;

		/// <summary>
		/// These two tabs switch between the stat comparison panel and the description/enchant
		/// panel; their handlers are assigned in Initialize.
		/// </summary>
		[SerializeField]
		private SpriteChangeTab _compareEquipStatusTab;
		[SerializeField]
		private SpriteChangeTab _equipDescriptionTab;

		[SerializeField]
		private GameObject _descriptionAndEnchantTextGO;

		[SerializeField]
		private Transform _descriptionAndEnchantTextListParent;

		/// <summary>
		/// One instance of this prefab is created per line of the candidate's enchant_description.
		/// </summary>
		[SerializeField]
		private GameObject _enchantTextListItemPrefab;
		#endregion


		#region ライフサイクルメソッド
		public EquipChangeWindow()
		{
		}

		protected override void Awake()
		{
			base.Awake();
		}
		#endregion

		/// <summary>
		/// Expects a non-empty list, because the slot title and icon are taken from element 0.
		/// selectedIndex must be a valid index into that list.
		/// </summary>
		public void Initialize(UnitVO unitVO, Texture2D unitIconTexture, List<EquipmentsListItemForChange> equipmentListItems, EquipmentVO currentEquipmentVO, int selectedIndex, EquipmentIconTextures equipmentIconTextures, Action afterChangeEquipment)
		{
			// セッター
			_unitVO = unitVO;
			_unitIconTexture = unitIconTexture;
			_equipmentListItems = equipmentListItems;
			_selectedIndex = selectedIndex;
			_maxCount = equipmentListItems.Count;

			_currentEquipmentVO = currentEquipmentVO;

			_afterChangeEquipmentCallback = afterChangeEquipment;

			_equipmentIconTextures = equipmentIconTextures;

			// The title group is searched twice, once for its Icon and once for its Title.
			var icon = transform.FindDeep("TitleGroup", true).FindDeep("Icon", false).GetComponent<RawImage>();
			var title = transform.FindDeep("TitleGroup", true).FindDeep("Title", false).GetComponent<Text>();
			// The item type of the first candidate picks one of the six Inspector icons and a
			// title string. A type outside 1 to 6 leaves both as they are.
			if (equipmentListItems[0].equipmentVO.type == 1)
			{
				icon.texture = _weaponIconTexture;
				title.text = "武器の変更";
			}
			else if (equipmentListItems[0].equipmentVO.type == 2)
			{
				icon.texture = _shieldIconTexture;
				title.text = "装備(頭)の変更";
			}
			else if (equipmentListItems[0].equipmentVO.type == 3)
			{
				icon.texture = _armorIconTexture;
				title.text = "装備(体)の変更";
			}
			else if (equipmentListItems[0].equipmentVO.type == 4)
			{
				icon.texture = _armIconTexture;
				title.text = "装備(手)の変更";
			}
			else if (equipmentListItems[0].equipmentVO.type == 5)
			{
				icon.texture = _lowerPartIconTexture;
				title.text = "装備(足)の変更";
			}
			else if (equipmentListItems[0].equipmentVO.type == 6)
			{
				icon.texture = _accessoryIconTexture;
				title.text = "装飾の変更";
			}

			// 下部のキャラ名
			var equipUnitNameText1 = transform.FindDeep("EquipUnitNameText1", false).GetComponent<Text>();
			equipUnitNameText1.text = unitVO.name;

			// 下部のキャラアイコン
			_selectedUnitFaceIconSimple.Initialize(_unitVO, _unitIconTexture);


			// The comparison tab starts selected and the description tab only enabled. Each
			// handler shows its own panel and hides the other one.
			_compareEquipStatusTab.SetSelected();
			_compareEquipStatusTab.onSelectedFunction = delegate {
				_compareDetailStatusesGO.SetActive(true);
				_descriptionAndEnchantTextGO.SetActive(false);
			};

			_equipDescriptionTab.SetEnable();
			_equipDescriptionTab.onSelectedFunction = delegate {
				_compareDetailStatusesGO.SetActive(false);
				_descriptionAndEnchantTextGO.SetActive(true);
			};

			// 現在の装備の表示
			SetCurrentEquipment();

			// 次の装備の表示
			SetAfterEquipment();
		}

		private void SetCurrentEquipment()
		{
			_currentEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_currentEquipmentVO, _equipmentIconTextures, _unitIconTexture);
			// Long-pressing the current item opens its tooltip.
			_currentEquipmentGO.GetComponent<LongTap>().onLongTap = delegate {
				ToolTipManager.OpenEquipmentToolTip(_currentEquipmentVO, true);
			};
		}

		private void SetAfterEquipment()
		{
			// The right arrow shows only when a later candidate exists, and the left arrow only
			// when an earlier one does. For example, with 3 items and index 2, only the left arrow
			// is visible.
			_rightArrowGO.SetActive((_selectedIndex < _maxCount - 1));
			_leftArrowGO.SetActive((_selectedIndex > 0));

			//-----------------------------------
			// 装備者の名前
			var equipUnitVO = UnitVO.FindBy(_equipmentListItems[_selectedIndex].equipmentVO.unit_id);
			// A null lookup for the candidate's unit_id means no unit holds that item.
			if (equipUnitVO == null)
			{
				_equipUnitNameText.text = "装備者なし";
			}
			else
			{
				_equipUnitNameText.text = equipUnitVO.name;
			}

			// The candidate panel uses the icon of the unit holding the candidate, not the
			// selected unit's icon.
			_afterEquipmentGO.GetComponent<EquipmentInfoGameObject>().SetData(_equipmentListItems[_selectedIndex].equipmentVO, _equipmentIconTextures, _equipmentListItems[_selectedIndex].equippingUnitIconTexture);
			_afterEquipmentGO.GetComponent<LongTap>().onLongTap = delegate {
				ToolTipManager.OpenEquipmentToolTip(_equipmentListItems[_selectedIndex].equipmentVO, true);
			};

			// All four of these read the candidate at the current _selectedIndex, so they must run
			// after the index is set.
			SetItemColor();
			SetDetailStatuses();
			SetDescriptionTextsListItems();
			InstantiateEnchantTextsListItems();
		}

		/// <summary>真っ黒ならもちろん装備できない。</summary>
		public void SetItemColor()
		{
			var blackFilterImage = _afterEquipmentGO.FindDeep("BlackFilter", true).GetComponent<Image>();
			string mess = string.Empty;
			// If the candidate is already equipped on this unit, the filter dims it, the equip
			// button is disabled and the message is set. Otherwise the filter is cleared, the
			// button is enabled and the message stays blank.
			if (_unitVO.id == _equipmentListItems[_selectedIndex].equipmentVO.unit_id)
			{
				// 既に装備してる装備。
				blackFilterImage.enabled = true;
				_equipButton.interactable = false;
				mess = "既に装備しています。";
			}
			else
			{
				blackFilterImage.enabled = false;
				_equipButton.interactable = true;
			}
			
			_cannotEquipTextGO.GetComponent<Text>().text = mess;
		}

		private void SetDetailStatuses()
		{
			// A fresh UnitVO holds only the projected totals, so the real _unitVO is never
			// modified by the preview.
			var unitVO = new UnitVO();
			var equipmentVO = _equipmentListItems[_selectedIndex].equipmentVO;	// 比較するために必要。
			// With no current item, every current stat counts as 0, so the preview is the unit's
			// totals plus the candidate's stats.
			bool isRemove = _currentEquipmentVO == null;

			// 基本
			var baseStatuesGO = _compareDetailStatusesGO.FindDeep("BaseStatuses", false).FindDeep("CompareValues", false);
			// For each stat, projected = unit total + (candidate − current), and
			// GetStatusDifference also writes that difference to the matching label. For example,
			// max_hp 120 with current hp 10 and candidate hp 15 gives a diff of 5, the label "+5"
			// and a preview of 125.
			unitVO.max_hp								= _unitVO.max_hp									+ GetStatusDifference(baseStatuesGO.FindDeep("HpValue", true), isRemove ? 0 : _currentEquipmentVO.hp, equipmentVO.hp);
			unitVO.max_mp								= _unitVO.max_mp									+ GetStatusDifference(baseStatuesGO.FindDeep("MpValue", true), isRemove ? 0 : _currentEquipmentVO.mp, equipmentVO.mp);
			unitVO.total_strength						= _unitVO.total_strength							+ GetStatusDifference(baseStatuesGO.FindDeep("StrengthValue", true), isRemove ? 0 : _currentEquipmentVO.strength, equipmentVO.strength);
			unitVO.total_intellect						= _unitVO.total_intellect							+ GetStatusDifference(baseStatuesGO.FindDeep("IntellectValue", true), isRemove ? 0 : _currentEquipmentVO.intellect, equipmentVO.intellect);
			unitVO.total_agility						= _unitVO.total_agility								+ GetStatusDifference(baseStatuesGO.FindDeep("AgilityValue", true), isRemove ? 0 : _currentEquipmentVO.agility, equipmentVO.agility);
			unitVO.total_dexterity						= _unitVO.total_dexterity							+ GetStatusDifference(baseStatuesGO.FindDeep("DexterityValue", true), isRemove ? 0 : _currentEquipmentVO.dexterity, equipmentVO.dexterity);
			unitVO.total_mind							= _unitVO.total_mind								+ GetStatusDifference(baseStatuesGO.FindDeep("MindValue", true), isRemove ? 0 : _currentEquipmentVO.mind, equipmentVO.mind);

			// 攻撃
			var offenseStatuesGO = _compareDetailStatusesGO.FindDeep("OffenseStatuses", false).FindDeep("CompareValues", false);
			unitVO.total_offense_attr1					= _unitVO.total_offense_attr1						+ GetStatusDifference(offenseStatuesGO.FindDeep("StrikeValue", true), isRemove ? 0 : _currentEquipmentVO.offense_attr1, equipmentVO.offense_attr1);	
			unitVO.total_offense_attr2					= _unitVO.total_offense_attr2						+ GetStatusDifference(offenseStatuesGO.FindDeep("SlashValue", false), isRemove ? 0 : _currentEquipmentVO.offense_attr2, equipmentVO.offense_attr2);
			unitVO.total_offense_attr3					= _unitVO.total_offense_attr3						+ GetStatusDifference(offenseStatuesGO.FindDeep("StubValue", true), isRemove ? 0 : _currentEquipmentVO.offense_attr3, equipmentVO.offense_attr3);
			unitVO.total_offense_attr10					= _unitVO.total_offense_attr10						+ GetStatusDifference(offenseStatuesGO.FindDeep("FireValue", true), isRemove ? 0 : _currentEquipmentVO.offense_attr10, equipmentVO.offense_attr10);
			unitVO.total_offense_attr11					= _unitVO.total_offense_attr11						+ GetStatusDifference(offenseStatuesGO.FindDeep("WaterValue", true), isRemove ? 0 : _currentEquipmentVO.offense_attr11, equipmentVO.offense_attr11);
			unitVO.total_offense_attr12					= _unitVO.total_offense_attr12						+ GetStatusDifference(offenseStatuesGO.FindDeep("WindValue", true), isRemove ? 0 : _currentEquipmentVO.offense_attr12, equipmentVO.offense_attr12);
			unitVO.total_offense_attr20					= _unitVO.total_offense_attr20						+ GetStatusDifference(offenseStatuesGO.FindDeep("HolyValue", true), isRemove ? 0 : _currentEquipmentVO.offense_attr20, equipmentVO.offense_attr20);
			unitVO.total_offense_attr21					= _unitVO.total_offense_attr21						+ GetStatusDifference(offenseStatuesGO.FindDeep("CurseValue", true), isRemove ? 0 : _currentEquipmentVO.offense_attr21, equipmentVO.offense_attr21);

			// 防御
			var defenseStatuesGO = _compareDetailStatusesGO.FindDeep("DefenseStatuses", false).FindDeep("CompareValues", false);
			unitVO.total_defense_attr1					= _unitVO.total_defense_attr1						+ GetStatusDifference(defenseStatuesGO.FindDeep("StrikeValue", true), isRemove ? 0 : _currentEquipmentVO.defense_attr1, equipmentVO.defense_attr1);
			unitVO.total_defense_attr2					= _unitVO.total_defense_attr2						+ GetStatusDifference(defenseStatuesGO.FindDeep("SlashValue", true), isRemove ? 0 : _currentEquipmentVO.defense_attr2, equipmentVO.defense_attr2);
			unitVO.total_defense_attr3					= _unitVO.total_defense_attr3						+ GetStatusDifference(defenseStatuesGO.FindDeep("StubValue", true), isRemove ? 0 : _currentEquipmentVO.defense_attr3, equipmentVO.defense_attr3);
			unitVO.total_defense_attr10					= _unitVO.total_defense_attr10						+ GetStatusDifference(defenseStatuesGO.FindDeep("FireValue", true), isRemove ? 0 : _currentEquipmentVO.defense_attr10, equipmentVO.defense_attr10);
			unitVO.total_defense_attr11					= _unitVO.total_defense_attr11						+ GetStatusDifference(defenseStatuesGO.FindDeep("WaterValue", true), isRemove ? 0 : _currentEquipmentVO.defense_attr11, equipmentVO.defense_attr11);
			unitVO.total_defense_attr12					= _unitVO.total_defense_attr12						+ GetStatusDifference(defenseStatuesGO.FindDeep("WindValue", true), isRemove ? 0 : _currentEquipmentVO.defense_attr12, equipmentVO.defense_attr12);
			unitVO.total_defense_attr20					= _unitVO.total_defense_attr20						+ GetStatusDifference(defenseStatuesGO.FindDeep("HolyValue", true), isRemove ? 0 : _currentEquipmentVO.defense_attr20, equipmentVO.defense_attr20);
			unitVO.total_defense_attr21					= _unitVO.total_defense_attr21						+ GetStatusDifference(defenseStatuesGO.FindDeep("CurseValue", true), isRemove ? 0 : _currentEquipmentVO.defense_attr21, equipmentVO.defense_attr21);

			// The projected unit is converted to detail statuses to fill the comparison panel.
			_compareDetailStatusesGO.GetComponent<DetailStatuses>().Initialize(DetailStatusesVO.BuildDetailStatusesVOFromUnitVO(unitVO), null, 0);
		}

		private void SetDescriptionTextsListItems()
		{
			var goTransform = _descriptionAndEnchantTextListParent.FindDeep("DescriptionText", true);
			var equipVO = _equipmentListItems[_selectedIndex].equipmentVO;
			
			// An empty description hides the text object. Otherwise both full-width and half-width
			// spaces become line breaks, so each space-separated segment sits on its own line.
			if (equipVO.description != string.Empty)
			{
				goTransform.SetActive(true);
				var parsms = goTransform.GetComponent<Text>();
				var description = equipVO.description.Replace("　", "\n");
				description = description.Replace(" ", "\n");
				parsms.text = description;
			}
			else
			{
				goTransform.SetActive(false);
			}
		}

		protected virtual void InstantiateEnchantTextsListItems()
		{
			// Clears every list child except the description text, which is kept and refreshed by
			// SetDescriptionTextsListItems.
			foreach(Transform child in _descriptionAndEnchantTextListParent)
			{
				if (child.name == "DescriptionText")
				{
					continue;
				}
				// Destroy is deferred until later in the frame, so the children are still in place
				// while this loop walks them.
				GameObject.Destroy(child.gameObject);
			}

			var equipVO = _equipmentListItems[_selectedIndex].equipmentVO;

			// The reader splits enchant_description into lines, and each line, including blank
			// ones, becomes one new prefab instance.
			using (var sr = new StringReader(equipVO.enchant_description))
			{
				string desc;
				while ((desc = sr.ReadLine()) != null)
				{
					Transform item = GameObject.Instantiate(_enchantTextListItemPrefab).transform;
					item.FindDeep("Text", false).GetComponent<Text>().text = desc;
					// Passing false for worldPositionStays keeps the prefab's local layout under
					// the list parent.
					item.SetParent(_descriptionAndEnchantTextListParent.transform, false);
				}
			}
		}


		/// <returns>差分のために引き算して得た値。</returns>
		/// <param name="go">値が大きくなるなら緑、小さくなるなら赤。</param>
		private int GetStatusDifference(GameObject go, int curEquipStat, int afterEquipStat)
		{
			// diff = after − before. A negative diff shows a minus sign with its absolute value, a
			// positive one shows a plus sign, and each sign gets its own color and restarts the
			// blink. Zero hides the label. For example, before 8 and after 5 gives -3, shown as
			// "-3".
			int diff = afterEquipStat - curEquipStat;
			var text = go.GetComponent<Text>();
			var blinkGraphic = go.GetComponent<BlinkGraphic>();
			if (diff < 0)
			{
				text.enabled = true;
				text.color = Utils.ConvertHexToColor(0xFF414EFFu);
				blinkGraphic.Initialize();
				text.text = "-" + (-1 * diff).ToString();
			}
			else if (0 < diff)
			{
				text.enabled = true;
				text.color = Utils.ConvertHexToColor(0x38FF41FFu);
				blinkGraphic.Initialize();
				text.text = "+" + diff.ToString();
			}
			else
			{
				text.enabled = false;
			}

			// The caller adds the returned diff to the unit's total, whether or not the label is
			// shown.
			return diff;
		}

		#region タップでコールされるメソッド
		public void OnClickRightArrow()
		{
			if (_selectedIndex >= _maxCount)
			{
				return;
			}
			// After the index changes, the whole candidate side is redrawn, including the arrows,
			// button state, stats and texts.
			++_selectedIndex;
			SetAfterEquipment();
		}

		public void OnClickLeftArrow()
		{
			if (_selectedIndex < 0)
			{
				return;
			}
			--_selectedIndex;
			SetAfterEquipment();
		}

		/// <summary>指定された装備を装備する。「装備を変更する」ボタン。</summary>
		public void OnClickEquipButton()
		{
			// Sends the candidate and the unit to the unit proxy. The failure callback is null, so
			// nothing here reacts to a failed request.
			App.proxy.unitProxy.Equip(_equipmentListItems[_selectedIndex].equipmentVO, _unitVO,
				delegate(){
					// The caller's callback runs before the close animation starts.
					_afterChangeEquipmentCallback();
					AnimationClose();
				},
				null
			);
		}

		public void OnClickCancelButton()
		{
			AnimationClose();
		}
		#endregion

		#region public メソッド
		protected override void Dispose()
		{
			base.Dispose();
			// After the base cleanup, the window's own GameObject is destroyed.
			GameObject.Destroy(gameObject);
		}
		#endregion
	}
}
