/*
 * Shows and edits one unit's merit abilities: a carousel of six job-specific lists, the merit
 * total against its maximum, and the unit's merit points. Initialize stores the unit and ability
 * data, BuildLoadAsseBundleNameList queues the icons the lists need, and the onBeforeEnter handler
 * set in Awake resets the UI and spawns list items over several frames. Tapping an item records it
 * as the selection, moves a shared cursor under it and enables the gain and lose buttons according
 * to its state. Those buttons open windows whose callback calls the unit proxy; on success the
 * items are refreshed in place and the selection is cleared. Leaving the scene destroys the items
 * and the instantiated icon asset.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Util;

using Scenes.UnitMenu;
using Scenes.UnitMenu.MeritAbilitiesList;
using Scenes.ExpeditionMenu.Battle;

namespace Jalriren.SceneController
{
	public class MeritAbilitiesChangeSceneController : SceneControllerBase
	{
		/// <summary>
		/// Set by Initialize and read when the scene enters, by the return button and by every
		/// refresh, so Initialize has to be called before the enter handlers run.
		/// </summary>
		private UnitVO _unitVO;
		private MeritAbilityVO _meritAbilityVO;

		private GameObject _meritTotalGO;
		private GameObject _meritExpGO;
		private GameObject _meritAbilitiesListGO;
		/// <summary>
		/// Scroll views for job codes 1 to 6 in this order; each has a descendant named Content
		/// that holds the spawned items.
		/// </summary>
		[SerializeField] private GameObject _cutListGO;
		[SerializeField] private GameObject _pierceListGO;
		[SerializeField] private GameObject _crushListGO;
		[SerializeField] private GameObject _shootListGO;
		[SerializeField] private GameObject _magicListGO;
		[SerializeField] private GameObject _healListGO;
		[SerializeField] private CarouselRect _carouselRect;
		[SerializeField] private UIIndicator _uiIndicator;
		[SerializeField] private GameObject _selectedCursorPrefab;
		/// <summary>
		/// Created on the first tap, then reused and reparented under whichever item is tapped;
		/// ClearSelectedCursor destroys it and nulls the field, so the next tap creates a new one.
		/// </summary>
		private GameObject _selectedCursorGO;

		[SerializeField] private GameObject _gainMeritAbilityWindowPrefab;
		[SerializeField] private GameObject _loseMeritAbilityWindowPrefab;
		[SerializeField] private GameObject _cautionMeritAbilitiesMaxText;

		/// <summary>
		/// The tapped ability; null means nothing is selected, which makes OnClickGainButton and
		/// OnClickLoseButton do nothing.
		/// </summary>
		private MeritActiveAbilityVO _selectedMeritActiveAbilityVO;
		private ColorOutlinedTextButton _gainMeritButton;
		private ColorOutlinedTextButton _loseMeritButton;
		
		[SerializeField] private GameObject _meritAbilitiesListItemPrefab;
		
		[SerializeField] private GameObject _skillIconAssetPrefab;
		/// <summary>
		/// Instantiated from _skillIconAssetPrefab each time the scene is about to enter and passed
		/// to every item and window; Dispose destroys it.
		/// </summary>
		private SkillIconAsset _skillIconAsset;

		[SerializeField] private GameObject _selectedJobTabGO;

		/// <summary>
		/// Holds item scripts in the same order as _meritAbilityVO.active_abilities, which
		/// SetMeritAbilityItems relies on when it indexes both with one counter.
		/// </summary>
		private List<MeritAbilitiesListItem> _meritAbilitiesListItemList = new List<MeritAbilitiesListItem>();

		public override string sceneName
		{
			get
			{
				return "MeritAbilitiesChange";
			}
		}

		protected override void Awake ()
		{
			base.Awake ();
			// Each child of the tab group moves the carousel to its own child index when it is
			// selected.
			for(int tabCount = 0; tabCount < _selectedJobTabGO.transform.childCount; tabCount++)
			{
				// Copies the loop counter, because a C# for-loop variable is shared across
				// iterations and every delegate would otherwise see its final value.
				int tmpIndex = tabCount;
				_selectedJobTabGO.transform.GetChild(tmpIndex).GetComponent<SpriteChangeTab>().onSelectedFunction = delegate() { MoveToOptionalIndex(tmpIndex); };
			}

			//UI設定
			GameObject meritAbilitiesGO 
				= base.transform.FindDeep("MeritAbilities");
			_meritTotalGO 
				= meritAbilitiesGO.FindDeep("MeritTotal");
			_meritExpGO 
				= meritAbilitiesGO.FindDeep("MeritExp");
			_gainMeritButton
				= base.transform.FindDeep("GainMeritButton").GetComponent<ColorOutlinedTextButton>();
			_loseMeritButton
				= base.transform.FindDeep("LoseMeritButton").GetComponent<ColorOutlinedTextButton>();
			
			// Runs before each entry. The icon asset must exist before the coroutine starts, since
			// every SetData call receives it, and both buttons stay disabled until an item is
			// tapped.
			onBeforeEnter += delegate() {
				//技アイコンのアセット生成
				_skillIconAsset =  Instantiate(_skillIconAssetPrefab).GetComponent<SkillIconAsset>();

				//各ボタン無効化
				_gainMeritButton.interactable = _loseMeritButton.interactable = false;

				//カルーセルをリセットしておく
				_carouselRect.SetForceIndexPosition(0);

				//心技体情報を設定
				SetMeritAbilityInfo();

				//心技体一覧をInstantiateするコルーチン
				StartCoroutine(InstantiateMeritAbilities());
			};

			// Keeps the tab bar in step when the carousel page changes, the reverse of the tab
			// delegates set above.
			_uiIndicator.onChangeCurrentPage = delegate(int page) {
				_selectedJobTabGO.GetComponent<TabGroup>().SetOptionalTabSelected(page);
			};

			//リターンボタン
			onReturnButtonClickDefault = delegate() 
			{
				// Goes back to MeritTypeSelect. The first callback has the new controller build
				// its asset bundle name list from the same unit, and the second initializes it
				// with that unit.
				SceneLoader.Instance.LoadSceneAsync("MeritTypeSelect", controller => {
					MeritTypeSelectSceneController sceneController 
						= controller as MeritTypeSelectSceneController;
					sceneController.BuildLoadAsseBundleNameList(_unitVO);
				}, controller => {
					MeritTypeSelectSceneController sceneController 
						= controller as MeritTypeSelectSceneController;
					sceneController.Initialize(_unitVO);
				});
			};
		}

		/// <summary>
		/// Initialize the specified unitVO and meritAbilityVO.
		/// </summary>
		/// <param name="unitVO">Unit vO.</param>
		/// <param name="meritAbilityVO">Merit ability vO.</param>
		public void Initialize(UnitVO unitVO, MeritAbilityVO meritAbilityVO)
		{
			_unitVO = unitVO;
			_meritAbilityVO = meritAbilityVO;
		}

		/// <summary>
		/// Sets the merit ability info.
		/// </summary>
		private void SetMeritAbilityInfo()
		{	
			//心技体総量をセットする
			SetMeritAbilityTotal();
			
			//心技体点をセットする
			SetMeritExp();
		}

		/// <summary>
		/// Instantiates the merit abilities.
		/// </summary>
		/// <returns>The merit abilities.</returns>
		private IEnumerator InstantiateMeritAbilities()
		{
			// Destroys the rows and the selection left from an earlier entry before building new
			// ones.
			ClearAllMeritAbilityItems();
			int count = 0;
			GameObject cutList = _cutListGO.FindDeep("Content");
			GameObject pierceList = _pierceListGO.FindDeep("Content");
			GameObject crushList = _crushListGO.FindDeep("Content");
			GameObject shootList = _shootListGO.FindDeep("Content");
			GameObject magicList = _magicListGO.FindDeep("Content");
			GameObject healList = _healListGO.FindDeep("Content");

			// Each ability gets one item, and its icon texture is looked up in the loaded asset
			// map by its icon path.
			foreach(MeritActiveAbilityVO meritActiveAbilityVO in _meritAbilityVO.active_abilities)
			{
				Transform listItem = Instantiate(_meritAbilitiesListItemPrefab).transform;
				var listItemScript = listItem.GetComponent<MeritAbilitiesListItem>();
				listItemScript.SetData(meritActiveAbilityVO, _unitVO.merit_exp, (Texture2D)this.assetBundleNameToAssetMap[meritActiveAbilityVO.currentAbility.icon_image_path], _skillIconAsset);

				//対象のリストアイテムを記憶しておく
				_meritAbilitiesListItemList.Add(listItemScript);

				//心技体リストアイテムがタップされた時に、記憶しておく（ボタン活性化などで必要、用途はカーソルの移動だけじゃない）
				listItemScript.onClick = delegate(MeritActiveAbilityVO argMeritActiveAbilityVO, Transform listItemTransform) {
					_selectedMeritActiveAbilityVO = argMeritActiveAbilityVO;

					// The cursor is made lazily once and then only reparented; SetParent with
					// false keeps its local layout, so it sits at the same spot inside any item.
					if(_selectedCursorGO == null)
					{
						_selectedCursorGO = Instantiate(_selectedCursorPrefab);
					}
					_selectedCursorGO.SetActive(true);
					_selectedCursorGO.transform.SetParent(listItemTransform, false);

                    // Gain needs the total below its maximum and the item's own checks to pass,
                    // while lose depends only on the item.
                    _gainMeritButton.interactable = AbleToClickGainButton(listItemTransform.GetComponent<MeritAbilitiesListItem>());
                    _loseMeritButton.interactable = AbleToClickLoseButton(listItemTransform.GetComponent<MeritAbilitiesListItem>());
				};
				
				GameObject AbilityListGO = null;
				
				// job_code picks the page: codes 1 to 6 map in order to the Content objects found
				// above.
				switch (meritActiveAbilityVO.job_code) {
					case 1:
						AbilityListGO = cutList;
						break;
					case 2:
						AbilityListGO = pierceList;
						break;
					case 3:
						AbilityListGO = crushList;
						break;
					case 4:
						AbilityListGO = shootList;
						break;
					case 5:
						AbilityListGO = magicList;
						break;
					case 6:
						AbilityListGO = healList;
						break;
					default:
						break;
				}

				listItem.SetParent(AbilityListGO.transform, false);
				// Yields one frame after the items at counts 0, 3, 6 and so on; seven abilities
				// therefore get three frame breaks instead of being built in one long frame.
				if(count%3 == 0)
				{
					yield return null;
				}

				count++;
			}
		}

		/// <summary>
		/// Sets the merit ability items.
		/// </summary>
		private void SetMeritAbilityItems()
		{
			//_meritAbilitiesListItemListに順序が同じで保存されている
			//Instantiateし直さないでsetDataだけで更新する
			for(int count = 0; count < _meritAbilityVO.active_abilities.Count; count++)
			{
				// Updates existing rows in place; count addresses the same ability in both lists
				// because InstantiateMeritAbilities added the rows in active_abilities order.
				MeritActiveAbilityVO meritActiveAbilityVO = _meritAbilityVO.active_abilities[count];
				_meritAbilitiesListItemList[count].SetData(meritActiveAbilityVO, _unitVO.merit_exp, (Texture2D)this.assetBundleNameToAssetMap[meritActiveAbilityVO.currentAbility.icon_image_path], _skillIconAsset);
			}
		}

		/// <summary>
		/// Sets the merit ability total.
		/// </summary>
		private void SetMeritAbilityTotal()
		{
			// The current total and the maximum are shown separately, the maximum after a slash,
			// e.g. 12 and 20 give "12" and "/20".
			_meritTotalGO.FindDeep("MeritCurrentValue").GetComponent<Text>().text = _meritAbilityVO.merit_ability_total.ToString();
			_meritTotalGO.FindDeep("MeritTotalValue").GetComponent<Text>().text = "/" + _meritAbilityVO.merit_ability_max.ToString();

			// Only exact equality with the maximum turns the value yellow and shows the caution
			// text; any other total resets both.
			if(_meritAbilityVO.merit_ability_total == _meritAbilityVO.merit_ability_max)
			{
				_meritTotalGO.FindDeep("MeritCurrentValue").GetComponent<Text>().color = Color.yellow;
				_cautionMeritAbilitiesMaxText.SetActive(true);
			}
			else
			{
				_meritTotalGO.FindDeep("MeritCurrentValue").GetComponent<Text>().color = Color.white;
				_cautionMeritAbilitiesMaxText.SetActive(false);
			}
		}

		/// <summary>
		/// Sets the merit exp.
		/// </summary>
		private void SetMeritExp()
		{
			// Both numbers are formatted by Utils.ConvertIntegerToCommaString, and the maximum
			// gets a leading slash like the total above.
			_meritExpGO.FindDeep("MeritExpValue").GetComponent<Text>().text = Utils.ConvertIntegerToCommaString(_unitVO.merit_exp);
			_meritExpGO.FindDeep("MeritExpMax").GetComponent<Text>().text = "/" + Utils.ConvertIntegerToCommaString(_unitVO.merit_exp_max);
		}

		/// <summary>
		/// Moves to optional index.
		/// </summary>
		/// <param name="index">Index.</param>
		public void MoveToOptionalIndex(int index)
		{
			// Returns quietly when no carousel is assigned, since the tab delegates set in Awake
			// call this.
			if(_carouselRect == null){ return; }
			_carouselRect.MoveToOptionalIndex(index);
		}

		/// <summary>
		/// Sets the tab selected.
		/// </summary>
		/// <param name="index">Index.</param>
		public void SetTabSelected(int index)
		{
			// Same call the indicator's page handler makes, exposed for outside callers.
			_selectedJobTabGO.GetComponent<TabGroup>().SetOptionalTabSelected(index);
		}

		/// <summary>
		/// Clears the selected cursor.
		/// </summary>
		private void ClearSelectedCursor()
		{
			Destroy(_selectedCursorGO);					//選択対象の心技体アイテムのカーソルを破棄
			_selectedMeritActiveAbilityVO = null;		//選択対象の心技体アイテムをnullにしておく
			_selectedCursorGO = null;		//カーソルをnullにしておく

			//各ボタン無効化
			_gainMeritButton.interactable = _loseMeritButton.interactable = false;
		}

		/// <summary>
		/// Clears all merit ability items.
		/// </summary>
		private void ClearAllMeritAbilityItems()
		{
			ClearSelectedCursor();
			// Unity defers Destroy until the end of the frame, so each Content's children remain
			// enumerable while these loops run.
			foreach(Transform cutItem in _cutListGO.FindDeep("Content", true).transform)
			{
				Destroy(cutItem.gameObject);
			}
			
			foreach(Transform pierceItem in _pierceListGO.FindDeep("Content", true).transform)
			{
				Destroy(pierceItem.gameObject);
			}

			foreach(Transform crushItem in _crushListGO.FindDeep("Content", true).transform)
			{
				Destroy(crushItem.gameObject);
			}

			foreach(Transform shootItem in _shootListGO.FindDeep("Content", true).transform)
			{
				Destroy(shootItem.gameObject);
			}

			foreach(Transform magicItem in _magicListGO.FindDeep("Content", true).transform)
			{
				Destroy(magicItem.gameObject);
			}

			foreach(Transform healItem in _healListGO.FindDeep("Content", true).transform)
			{
				Destroy(healItem.gameObject);
			}
		}

		/// <summary>
		/// 入力されたListItemのスキルは取得可能であるかを確認する
		/// つまり、現在の総量と最大量の状態、選択対象のスキルコストの状態を見て呼び出し元で判断し、結果返す
		/// </summary>
		/// <returns><c>true</c>, if click gain button was abled, <c>false</c> otherwise.</returns>
		public bool AbleToClickGainButton(MeritAbilitiesListItem listItem)
		{
			// A full total blocks any gain regardless of the item, e.g. a total of 20 with a
			// maximum of 20.
			if(_meritAbilityVO.merit_ability_total == _meritAbilityVO.merit_ability_max) return false;

			return listItem.AbleToGain();
		}

		/// <summary>
		/// 入力されたListItemのスキルは強化解除可能であるかを確認する
		/// つまり、選択対象のスキルの状態を見て判断し、結果返す
		/// </summary>
		/// <returns><c>true</c>, if click lose button was abled, <c>false</c> otherwise.</returns>
		public bool AbleToClickLoseButton(MeritAbilitiesListItem listItem)
		{
			return listItem.AbleToLose();
		}
		
		/// <summary>
		/// Raises the click gain button event.
		/// </summary>
		public void OnClickGainButton()
		{
			//心技体選択してない時は無反応
			if(_selectedMeritActiveAbilityVO == null)
			{
				return;
			}

			//心技体付与ウィンドウを開く
			GainMeritAbilityWindow gainMeritAbilityWindow = Instantiate(_gainMeritAbilityWindowPrefab).GetComponent<GainMeritAbilityWindow>();
			// The window gets the current exp, total and maximum for display, plus a callback into
			// GainMerit.
			gainMeritAbilityWindow.Initialize(_unitVO,
			                                  _selectedMeritActiveAbilityVO,
			                                  _unitVO.merit_exp,
			                                  (Texture2D)this.assetBundleNameToAssetMap[_selectedMeritActiveAbilityVO.currentAbility.icon_image_path],
			                                  _meritAbilityVO.merit_ability_total,
			                                  _meritAbilityVO.merit_ability_max,
			                                  _skillIconAsset,
			                                  delegate() { GainMerit(); }
			                                  );
			WindowManager.OpenWithModal(gainMeritAbilityWindow);
		}

		/// <summary>
		/// Gains the merit.
		/// </summary>
		public void GainMerit()
		{
			// Reads the name before the request because the success callback clears the selection
			// through ClearSelectedCursor, after which the field is null.
			string kindName = _selectedMeritActiveAbilityVO.currentAbility.kind_name;
			App.proxy.unitProxy.GainMeritActiveAbility(_selectedMeritActiveAbilityVO,
				_meritAbilityVO,
				delegate {
					// Rows and total are refreshed from _meritAbilityVO and _unitVO first, then
					// the exp display, and only then the confirmation window opens.
					UpdateAfterMeritAbilityChanged();

					SetMeritExp();

					//確認文
					string message = "心技体ポイントで\n「" + kindName + "」のレベルを上げました";
					WindowManager.OpenWithModal(
						ConfirmWindow.Build("確認",
							message,
							null,
							"閉じる")
						);
				});
		}

		/// <summary>
		/// Raises the click lose button event.
		/// </summary>
		public void OnClickLoseButton()
		{
			//心技体選択してない時は無反応
			if(_selectedMeritActiveAbilityVO == null)
			{
				return;
			}

			//心技体強化解除ウィンドウを開く
			LoseMeritAbilityWindow loseMeritAbilityWindow = Instantiate(_loseMeritAbilityWindowPrefab).GetComponent<LoseMeritAbilityWindow>();
			loseMeritAbilityWindow.Initialize(_unitVO,
			                                  _selectedMeritActiveAbilityVO,
			                                  (Texture2D)this.assetBundleNameToAssetMap[_selectedMeritActiveAbilityVO.currentAbility.icon_image_path],
			                                  _meritAbilityVO.merit_ability_total,
			                                  _meritAbilityVO.merit_ability_max,
			                                  _skillIconAsset,
			                                  delegate() { LoseMerit(); }
			                                  );
			WindowManager.OpenWithModal(loseMeritAbilityWindow);
		}

		/// <summary>
		/// Loses the merit.
		/// </summary>
		public void LoseMerit()
		{
			// Captured before the request for the same reason as in GainMerit.
			string kindName = _selectedMeritActiveAbilityVO.currentAbility.kind_name;
			App.proxy.unitProxy.LoseMeritActiveAbility(_selectedMeritActiveAbilityVO,
				_meritAbilityVO,
				delegate(bool isUnset) {
					UpdateAfterMeritAbilityChanged();

					//確認文
					string message = "心技体ポイントで\n「" + kindName + "」のレベルを下げました";
					// When the proxy reports isUnset, a highlighted notice is appended to the
					// message.
					if(isUnset)
					{
						message += "\n\n<color=#FCFF3AFF>！注意！\nレベル制限枠の条件を下回ったため、自動的に技・術セット枠から外されました</color>";
					}
					WindowManager.OpenWithModal(
						ConfirmWindow.Build("確認",
							message,
							null,
							"閉じる")
						);
				});
		}

		/// <summary>
		/// Updates the after merit ability changed.
		/// </summary>
		private void UpdateAfterMeritAbilityChanged()
		{
			// Refreshes the rows, then the total, then drops the selection and disables both
			// buttons, since the changed item may no longer allow the same action.
			SetMeritAbilityItems();
			SetMeritAbilityTotal();
			ClearSelectedCursor();
		}

		/// <summary>
		/// Builds the load asse bundle name list.
		/// </summary>
		/// <param name="unitVO">Unit vO.</param>
		/// <param name="meritAbilityVO">Merit ability vO.</param>
		public void BuildLoadAsseBundleNameList(UnitVO unitVO, MeritAbilityVO meritAbilityVO)
		{
			// Queues the face icon and each ability's current icon path; the icon paths are the
			// keys later read from assetBundleNameToAssetMap.
			this.loadAssetBundleNameList.Add(unitVO.face_icon_image_path);

			foreach(MeritActiveAbilityVO meritActiveAbilityVO in meritAbilityVO.active_abilities)
			{
				this.loadAssetBundleNameList.Add(meritActiveAbilityVO.currentAbility.icon_image_path);
			}
		}

		protected override void OnQuitCompleteLocal ()
		{
			// Destroys the rows before Dispose, which clears them again along with the icon asset
			// and the item list.
			ClearAllMeritAbilityItems();
			this.Dispose();
		}

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		public override void Dispose()
		{
			// Base cleanup runs first, then the icon asset, the row references and the row objects
			// are released.
			base.Dispose();

			//Instantiateしたアセットを削除する
			if(_skillIconAsset != null)
			{
				Destroy(_skillIconAsset.gameObject);
				_skillIconAsset = null;
			}
			
			//_meritAbilitiesListItemListの参照を削除
			_meritAbilitiesListItemList.Clear();
			
			//心技体リストアイテムを削除
			ClearAllMeritAbilityItems();
		}
	}
}
