/*
 * Lets the player pick how many of one item to use on one unit, previews the outcome, and sends
 * the use request. Initialize stores the item and unit and records the starting value and cap for
 * the item type. The before-enter handler then resets the count to 1 and fills the screen. The
 * plus and minus handlers change _currentSelectedNum, recompute the preview through UpdateTotalExp
 * for experience-type items, and refresh the button states; AbleToPlus decides how far a plus step
 * may go. Using the item opens a result window and, after a level-up, a level-up window once
 * passives have loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using UniRx;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.Core;
using Jalriren.Util;

namespace Jalriren.SceneController
{
	public class UseItemToUnitConfirmSceneController : SceneControllerBase
	{
		public override string sceneName { get { return "UseItemToUnitConfirm"; } }
		public override string explainText { get { return string.Empty; } }

		private ItemVO _itemVO;
		private UnitVO _unitVO;

		[SerializeField]
		private GameObject _useItemToUnitResultWindowPrefab;
		[SerializeField]
		private GameObject _levelUpWindowPrefab;
		[SerializeField]
		private GameObject _unitInfoGO;
		[SerializeField]
		private GameObject _itemInfoGO;

		[SerializeField]
		private Text _haveItemNumText;
		[SerializeField]
		private Text _currentSelectedNumText;
		[SerializeField]
		private Text _parameterTitleText;

		private int _baseTotalParameter;

		//レベル・経験値関連
		[SerializeField]
		private GameObject _expValuesGO;
		[SerializeField]
		private Text _totalGainExpText; //増減値
		[SerializeField]
		private Text _totalExpText;
		[SerializeField]
		private Text _maxExpText;
		[SerializeField]
		private Text _procificientLevelText;
		[SerializeField]
		private Text _jobLevelText;
		//ドーピング関連
		[SerializeField]
		private GameObject _dopingValuesGO;
		[SerializeField]
		private Text _currentStatusText;

		[SerializeField]
		private ColorOutlinedTextButton _plusButton;
		[SerializeField]
		private ColorOutlinedTextButton _plus10Button;
		[SerializeField]
		private ColorOutlinedTextButton _minusButton;
		[SerializeField]
		private ColorOutlinedTextButton _minus10Button;

		/// <summary>
		/// Holds the count the player has chosen; it is kept at 1 or more by the minus handler and
		/// reset to 1 on each entry.
		/// </summary>
		private ReactiveProperty<int> _currentSelectedNum = new ReactiveProperty<int>(0); //選択されてるアイテム数
		private ReactiveProperty<int> _totalGainExp = new ReactiveProperty<int>(0);
		private ReactiveProperty<int> _totalExp = new ReactiveProperty<int>(0);
		private ReactiveProperty<int> _maxExp = new ReactiveProperty<int>(0);
		private ReactiveProperty<int> _procificientLevel = new ReactiveProperty<int>();
		private ReactiveProperty<int> _jobLevel = new ReactiveProperty<int>();

		protected override void Awake()
		{
			// Each reactive value is bound to its label once here, so the rest of the code only
			// sets .Value; the gain label gets a "+" prefix and the job level an "Lv." prefix.
			base.Awake();
			//現在選択している数
			_currentSelectedNum.SubscribeToText(_currentSelectedNumText);
			//合計経験値
			_totalExp.SubscribeToText(_totalExpText);
			//経験値増減値
			_totalGainExp.Select((a) => "+" + a).Subscribe(a => _totalGainExpText.text = a);

			//技巧レベル
			_procificientLevel.SubscribeToText(_procificientLevelText);
			//クラスレベル
			_jobLevel.Select((a) => "Lv." + a).SubscribeToText(_jobLevelText);
			_maxExp.SubscribeToText(_maxExpText);

			this.onBeforeEnter += () => {
				SetUnitInfo();
				// This resets to 1 before the preview is computed, so every visit starts from a
				// single item whatever count was chosen before.
				_currentSelectedNum.Value = 1;
				SwitchParameter();
				_jobLevelText.GetComponent<BlinkGraphic>().enabled = false;
				_jobLevelText.color = Color.white;
				// Doping items show the unit's current value for the item's stat, random doping
				// items show nothing, and all other types get the experience preview.
				if(_itemVO.item_type == ItemType.DOPING_ITEM)
				{
					_currentStatusText.text = _itemVO.GetDopingItemUnitValue(_unitVO).ToString();
				}
				else if(_itemVO.item_type == ItemType.DOPING_ITEM_RANDOM)
				{
					//NOTE: ランダムの場合、レベルが上がるたび算出するので初期化
					_currentStatusText.text = string.Empty;
				}
				else
				{
					UpdateTotalExp();
				}
				// This runs after UpdateTotalExp because the button states read the preview values
				// it sets (_totalExp, _jobLevel, _procificientLevel).
				UpdatePlusAndMinusButton();
				SetUseItemData();
				SetItemHaveNum();
			};

			this.onReturnButtonClickDefault = () => {
				// Returning goes back to target selection for the same item, not to the item list.
				Scenes.ItemMenu.ItemMenuCommand.Instance.LoadSelectTarget(_itemVO);
			};
		}

		/// <summary>
		/// Must run before the scene is entered: it sets the _baseTotalParameter and _maxExp values
		/// that UpdateTotalExp and AbleToPlus read.
		/// </summary>
		public void Initialize(Jalriren.VO.ItemVO itemVO, Jalriren.VO.UnitVO unitVO)
		{
			_itemVO = itemVO;
			_unitVO = unitVO;

			//総合値レベルの時の場合
			if(_itemVO.item_type == ItemType.PROFICIENT_EXP_ITEM)
			{
				_parameterTitleText.text = _itemVO.GetItemTargetParameterTitle() + " Lv.";
				_parameterTitleText.color = Color.black;
				_procificientLevelText.text = _unitVO.attr_level(_itemVO.target_kind, _itemVO.exp_attr).ToString();
				_procificientLevelText.gameObject.SetActive(true);
			}
			else if(_itemVO.item_type == ItemType.DOPING_ITEM_RANDOM)
			{
				_parameterTitleText.text = "ランダムでボーナス値が上昇します";
				_parameterTitleText.color = Utils.ConvertHexToColor(0xFF3030FF);
				_procificientLevelText.gameObject.SetActive(false);
			}
			else
			{
				_parameterTitleText.color = Color.black;
				_parameterTitleText.text = _itemVO.GetItemTargetParameterTitle();
				_procificientLevelText.gameObject.SetActive(false);
			}

			// indexで振り分け
			switch(_itemVO.item_type)
			{
				case Jalriren.VO.ItemType.EXP_ITEM:
					// For EXP_ITEM these starting values are replaced as soon as UpdateTotalExp
					// runs, because that method takes level, cap and experience from
					// EstimateJobValues.
					_baseTotalParameter = _unitVO.exp;
					_maxExp.Value = _unitVO.next_exp;
					break;
				case Jalriren.VO.ItemType.MERIT_EXP_ITEM:
					_baseTotalParameter = _unitVO.merit_exp;
					_maxExp.Value = _unitVO.merit_exp_max;
					break;
				case Jalriren.VO.ItemType.DOPING_ITEM:
					_baseTotalParameter = _itemVO.GetDopingItemUnitValue(_unitVO);
					_maxExp.Value = 0;
					break;
				case Jalriren.VO.ItemType.DOPING_ITEM_RANDOM:
					// Random doping has no base value or cap, so both stay 0.
					_baseTotalParameter = 0;
					_maxExp.Value = 0;
					break;
				case Jalriren.VO.ItemType.PROFICIENT_EXP_ITEM:
					_baseTotalParameter = _unitVO.attr_exp(_itemVO.target_kind, _itemVO.exp_attr);
					_maxExp.Value = _unitVO.attr_req_exp(_itemVO.target_kind, _itemVO.exp_attr);
					break;
			}
		}

		private void SetUseItemData()
		{
			_itemInfoGO.GetComponent<Jalriren.UI.ItemInfoGameObject>().SetData(_itemVO);
		}

		private void SetItemHaveNum()
		{
			_haveItemNumText.text = _itemVO.num.ToString();
		}

		/// <summary>
		/// The value argument is the requested step, for example 1 or 10, as wired to the buttons.
		/// </summary>
		public void OnClickPlusButton(int value)
		{
			// Asking for more than is owned is limited to the owned count, then checked against the cap.
			value = Math.Min(value, _itemVO.num - _currentSelectedNum.Value);
			if(_currentSelectedNum.Value + value > _itemVO.num)
			{
				_currentSelectedNum.Value = _itemVO.num;
			}
			else
			{
				//ループで、最大値と最小値から1ずつ減らしていき、falseでなければプラスする
				for (int i = value; i > 0; i--)
				{
					// The loop tries the largest step first and stops at the first i for which
					// AbleToPlus(i-1) is true; if none passes, the count stays unchanged. Example:
					// owning 5 with 1 selected and pressing +10 gives value = min(10, 4) = 4, so
					// steps 4, 3, 2 and 1 are tried in turn.
					Debug.Log("_currentSelectedNum"+_currentSelectedNum + "i:" + i);
					if(AbleToPlus(i-1))
					{
						_currentSelectedNum.Value += i;
						break;
					}
				}
			}

			// Doping previews do not depend on the count, so only experience items are
			// recalculated.
			if(_itemVO.item_type != ItemType.DOPING_ITEM && _itemVO.item_type != ItemType.DOPING_ITEM_RANDOM)
			{
				UpdateTotalExp();
			}
			
			UpdatePlusAndMinusButton();
		}

		public void OnClickMinusButton(int value)
		{
			// Example: with 3 selected, pressing -10 gives 3 - 10 < 1, so the count becomes 1 and
			// never drops to zero.
			if(_currentSelectedNum.Value - value < 1)
			{
				_currentSelectedNum.Value = 1;
			}
			else
			{
				_currentSelectedNum.Value -= value;
			}

			if(_itemVO.item_type != ItemType.DOPING_ITEM && _itemVO.item_type != ItemType.DOPING_ITEM_RANDOM)
			{
				UpdateTotalExp();
			}
			
			UpdatePlusAndMinusButton();
		}

		private void SetUnitInfo()
		{
			//NOTE: 来たら画像をキャッシュから呼び出す
			_unitInfoGO.GetComponent<Jalriren.UI.UnitInfoGameObject>().SetData(_unitVO, (Texture2D)assetBundleNameToAssetMap[_unitVO.face_icon_image_path]);
			// The face icon is read from assetBundleNameToAssetMap by the path that
			// BuildLoadAsseBundleNameList added to the load list. The label text is chosen by
			// player_unit_flg.
			if(_unitVO.player_unit_flg)
			{
				_unitInfoGO.FindDeep("Label", false).FindDeep("Text", false).GetComponent<Text>().text = "主人公";
			}
			else
			{
				_unitInfoGO.FindDeep("Label", false).FindDeep("Text", false).GetComponent<Text>().text = "式姫";
			}
		}

		public void OnClickUseButton()
		{
			var itemName =  _itemVO.name;
			// Passing UseItem directly means the request is sent only when Yes is pressed.
			YesNoWindow yesNoWindow = YesNoWindow.Build("確認", itemName + "を" + _currentSelectedNum + "個使用しますか？",
				UseItem,
				null, "はい", "いいえ");
			WindowManager.OpenWithModal(yesNoWindow, true);
		}

		private void UseItem()
		{
			//NOTE: アビリティを覚えた時の演出のためにあらかじめ作っておく
			var preJobLevel = 0;
			// The levels are captured before the request so the callback can compare them; it
			// reports a level-up only if _unitVO's level has changed by the time the callback
			// runs.
			var preAttrLevel = 0;
			if(_itemVO.item_type == ItemType.EXP_ITEM)
			{
				preJobLevel = _unitVO.job_level;
			}
			if(_itemVO.item_type == ItemType.PROFICIENT_EXP_ITEM)
			{
				preAttrLevel = _unitVO.attr_level(_itemVO.target_kind, _itemVO.exp_attr);
			}

			// The chosen count is passed as the last argument, so one request uses all selected
			// items.
			Jalriren.Core.App.proxy.itemProxy.UseToUnit(_itemVO, _unitVO, (exp, levelUpResultUnitVO) => {

				var levelUp = false;
				if(_itemVO.item_type == ItemType.EXP_ITEM)
				{
					levelUp = _unitVO.job_level > preJobLevel;
				}
				if(_itemVO.item_type == ItemType.PROFICIENT_EXP_ITEM)
				{
					levelUp = _unitVO.attr_level(_itemVO.target_kind, _itemVO.exp_attr) > preAttrLevel;
				}

				var useItemToUnitResultWindow_g = Instantiate(_useItemToUnitResultWindowPrefab);
				var unitResultWindow = useItemToUnitResultWindow_g.GetComponent<UseItemToUnitResultWindow>();
				// The result window is opened first; the level-up window, if any, opens later from
				// the passive-loading callback.
				unitResultWindow.Initialize(_itemVO, _unitVO, exp,(Texture2D)assetBundleNameToAssetMap[_unitVO.face_icon_image_path], levelUp);
				WindowManager.OpenWithModal(unitResultWindow, true);

				// The level-up window needs both a detected rise and a non-null result object, and
				// it waits for LoadPassives to finish before it is built.
				if(levelUp && levelUpResultUnitVO != null)
				{
					Jalriren.Core.App.proxy.passiveProxy.LoadPassives(() => {						
						var levelUpWindow_g = Instantiate(_levelUpWindowPrefab);
						var levelUpWindow = levelUpWindow_g.GetComponent<Scenes.ExpeditionMenu.Result.LevelUpWindow>();
						levelUpWindow.Initialize(_unitVO, levelUpResultUnitVO.levelup_times, levelUpResultUnitVO.diffDetailsStatusesVO, levelUpResultUnitVO.learnedActiveAbilityVOs, levelUpResultUnitVO.learnedPassiveAbilityVOs, levelUpResultUnitVO.learnedHeroinePassiveAbilityVOs,(Texture2D)assetBundleNameToAssetMap[_unitVO.face_icon_image_path]);
						WindowManager.OpenWithModal(levelUpWindow, true);
					});
				}
			}, _currentSelectedNum.Value);
		}

		public void OnClickCloseButton()
		{
			Scenes.ItemMenu.ItemMenuCommand.Instance.LoadSelectTarget(_itemVO);
		}

		private void SwitchParameter()
		{
			// Exactly one of the two panels is active: the doping panel for both doping types, and
			// the experience panel for every other type.
			_dopingValuesGO.SetActive(_itemVO.item_type == ItemType.DOPING_ITEM || _itemVO.item_type == ItemType.DOPING_ITEM_RANDOM);
			_expValuesGO.SetActive(_itemVO.item_type != ItemType.DOPING_ITEM && _itemVO.item_type != ItemType.DOPING_ITEM_RANDOM);
		}

		private void UpdateTotalExp()
		{
			// The preview uses the total gain from all selected items, count × exp_value.
			var value = _currentSelectedNum.Value * _itemVO.exp_value;

			//NOTE: 合計で出して計算をしているので下記、シンプルです
			//NOTE: ユニットごとで違うのでここで計算する

			//経験値アイテムによる合計経験値算出
			if (_itemVO.item_type == Jalriren.VO.ItemType.MERIT_EXP_ITEM){
				//経験値は最大値を持っている
				if(value + _baseTotalParameter >= _maxExp.Value)
				{
					// Example: base 80, cap 100, exp_value 15 and 2 selected gives 30. Because 80
					// + 30 ≥ 100, the gain is cut to 20, the total becomes 100 and the gain label
					// shows +20.
					value = _maxExp.Value - _baseTotalParameter;
				}
				_totalExp.Value = value + _baseTotalParameter;
			}
			//クラスレベル経験値アイテムによる合計経験値算出
			else if(_itemVO.item_type == Jalriren.VO.ItemType.EXP_ITEM){
				// EstimateJobValues returns the "level", "max_exp" and "exp" the unit would reach
				// with this gain. A level above the current one makes the level label blink, with
				// the blink period copied from the gain label's blinker.
				Dictionary<string,int> resultUnitValues = _unitVO.EstimateJobValues(value);

				var _blinker = _jobLevelText.GetComponent<BlinkGraphic> ();
				if(resultUnitValues["level"] > _unitVO.job_level)
				{
					_blinker.enabled = true;
					_jobLevelText.color = Utils.ConvertHexToColor(0x38FF41FF);
					_blinker.sec = _totalGainExpText.GetComponent<BlinkGraphic>().sec;
				}
				else
				{
					_blinker.enabled = false;
					_jobLevelText.color = Color.white;
				}
				//レベル
				_jobLevel.Value = resultUnitValues["level"];
				//最大経験値
				_maxExp.Value = resultUnitValues["max_exp"];
				//現在経験値
				_totalExp.Value = resultUnitValues["exp"];
			}
			else if(_itemVO.item_type == Jalriren.VO.ItemType.PROFICIENT_EXP_ITEM){
				// Same approach for the attribute level. Here the estimate is keyed by exp_type,
				// while the comparison uses attr_level with target_kind.
				Dictionary<string,int> resultUnitValues = _unitVO.EstimateAttrValues(_itemVO.exp_type, _itemVO.exp_attr, value);

				var _blinker = _procificientLevelText.GetComponent<BlinkGraphic> ();
				if(resultUnitValues["level"] > _unitVO.attr_level(_itemVO.target_kind, _itemVO.exp_attr))
				{
					_procificientLevelText.color = Utils.ConvertHexToColor(0x38FF41FF);
					_blinker.enabled = true;
					_blinker.sec = _totalGainExpText.GetComponent<BlinkGraphic>().sec;
				}
				else
				{
					_procificientLevelText.color = Color.black;
					_blinker.enabled = false;
				}
				//レベル
				_procificientLevel.Value = resultUnitValues["level"];
				//最大経験値
				_maxExp.Value = resultUnitValues["max_exp"];
				//現在経験値
				_totalExp.Value = resultUnitValues["exp"];
			}
			//増減値
			_totalGainExp.Value = value;
		}

		public void UpdatePlusAndMinusButton()
		{
			//プラスボタンの有効、無効の更新
			if(_itemVO.item_type == Jalriren.VO.ItemType.DOPING_ITEM || _itemVO.item_type == Jalriren.VO.ItemType.DOPING_ITEM_RANDOM)
			{
				// For doping items, plus is enabled only while the owned count exceeds the
				// selection.
				var _interactable = (_itemVO.num > _currentSelectedNum.Value);
				_plus10Button.interactable = _interactable;
				_plusButton.interactable = _interactable;
			}
			else if(_itemVO.item_type == Jalriren.VO.ItemType.MERIT_EXP_ITEM)
			{
				// Merit plus is also disabled once the previewed total reaches the cap;
				// UpdateTotalExp never lets the total go past that cap.
				var _interactable = (_itemVO.num > _currentSelectedNum.Value && _totalExp.Value < _maxExp.Value);
				_plus10Button.interactable = _interactable;
				_plusButton.interactable = _interactable;
			}
			//技巧アイテム
			else if(_itemVO.item_type == Jalriren.VO.ItemType.PROFICIENT_EXP_ITEM)
			{
				// For proficiency and job items, plus also stops once the previewed level is at
				// the maximum.
				var _interactable = (_itemVO.num > _currentSelectedNum.Value && !_unitVO.IsAttrLevelMax(_itemVO.exp_type, _procificientLevel.Value));
				_plus10Button.interactable = _interactable;
				_plusButton.interactable = _interactable;
			}
			//クラスレベルアイテム
			else if(_itemVO.item_type == Jalriren.VO.ItemType.EXP_ITEM)
			{
				var _interactable = (_itemVO.num > _currentSelectedNum.Value && !_unitVO.IsJobLevelMax(_jobLevel.Value));
				_plus10Button.interactable = _interactable;
				_plusButton.interactable = _interactable;
			}

			//マイナスボタンの有効、無効の更新
			{
				// Minus is enabled only above 1, matching the floor enforced in
				// OnClickMinusButton.
				var _interactable = (1 < _currentSelectedNum.Value);
				_minus10Button.interactable = _interactable;
				_minusButton.interactable = _interactable;
			}
		}

		//最大限まで+できるか、追加のBoolです
		public bool AbleToPlus(int PlusNum)
		{
			// Returns whether the selection can grow to current + PlusNum. The doping branch
			// ignores PlusNum and checks only the owned count.
			if(_itemVO.item_type == Jalriren.VO.ItemType.DOPING_ITEM || _itemVO.item_type == Jalriren.VO.ItemType.DOPING_ITEM_RANDOM)
			{
				return (_itemVO.num > _currentSelectedNum.Value);
			}
			else if(_itemVO.item_type == Jalriren.VO.ItemType.MERIT_EXP_ITEM)
			{
				// Example: base 80, cap 100, exp_value 15, 1 selected and PlusNum 0 gives 80 + 15
				// = 95 < 100, so true; with PlusNum 1 it gives 110, so false.
				return (_itemVO.num > _currentSelectedNum.Value && (_baseTotalParameter + (_currentSelectedNum.Value + PlusNum) * _itemVO.exp_value) < _maxExp.Value);
			}
			//技巧アイテム
			else if(_itemVO.item_type == Jalriren.VO.ItemType.PROFICIENT_EXP_ITEM)
			{
				// This simulates the proficiency gain for current + PlusNum items and refuses when
				// the resulting level would be at the maximum.
				var attrData = _unitVO.EstimateAttrValues(_itemVO.exp_type, _itemVO.exp_attr, (_currentSelectedNum.Value + PlusNum) * _itemVO.exp_value);
				var att_lv = attrData["level"];
				return (_itemVO.num > _currentSelectedNum.Value && !_unitVO.IsAttrLevelMax(_itemVO.exp_type, att_lv));
			}
			//クラスレベルアイテム
			else if(_itemVO.item_type == Jalriren.VO.ItemType.EXP_ITEM)
			{
				var levelUpResultUnitVO = _unitVO.EstimateJobValues((_currentSelectedNum.Value + PlusNum) * _itemVO.exp_value);
				var job_lv = levelUpResultUnitVO["level"];
				return (_itemVO.num > _currentSelectedNum.Value && !_unitVO.IsJobLevelMax(job_lv));
			}

			// Item types not handled above can never be increased.
			return false;
		}
			
		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		public void BuildLoadAsseBundleNameList(Jalriren.VO.UnitVO unitVO)
		{
			// Adds the unit's face icon path so the icon is present in assetBundleNameToAssetMap
			// when SetUnitInfo and UseItem read it.
			loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
		}

		public override void Dispose ()
		{
			base.Dispose ();
			// Only _jobLevel is reset here; the other reactive values are overwritten on the next
			// Initialize and entry.
			_jobLevel.Value = 0;
		}
	}
}
