/*
 * Runs the screen where a unit's passive abilities are equipped and unequipped. On entering, it
 * fills a held list and an equipped list from the unit's passive abilities, both ordered by the
 * current sort type. Clicking an item moves an ability between the two lists by flipping its
 * is_set flag and refreshing both lists. Any such edit sets _isChange. The return button, the
 * overlay menu buttons, unit switching and the active-ability screen all pass through
 * ConfirmSaveChange, so pending edits are sent to the server before the next step runs. Switching
 * units loads the target unit from the server, rebuilds both lists and fetches its portrait
 * texture, and only then allows another switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using Jalriren.Core.AssetBundle;
using Jalriren.UI;

namespace Jalriren.SceneController
{
	// パッシブアビリティ設定画面
	public class PassiveAbilityChangeSceneController : SceneControllerBase
	{		
		public override string sceneName { get { return "PassiveAbilityChange"; } }

		/// <summary>
		/// Number of slot images in _emptyListItems that get greyed or restored, so that array
		/// needs at least this many entries; the unit's own passive_limit_count decides how many of
		/// them are usable.
		/// </summary>
		private const int MAX_EQUIPABLE_NUM = 3;

		/// <summary>
		/// Unit being edited; ChangeUnit replaces it after the server returns the next unit.
		/// </summary>
		private UnitVO _unitVO;

		/// <summary>
		/// Position of _unitVO in _unitVOList; it is -1 when IndexOf finds no match, and
		/// IsAbleToChangeUnit then refuses to switch.
		/// </summary>
		private int _currentUnitIndex;

		private List<UnitVO> _unitVOList;

		/// <summary>
		/// One prefab serves both the held list and the equipped list; the bool passed to SetData
		/// tells the two uses apart.
		/// </summary>
		public GameObject _passivesListItemPrefab;

		[SerializeField]
		private GameObject __passiveAbilitySortWindowPrefab;

		/// <summary>
		/// Static copy of the serialized prefab, filled in Awake; the static property returns
		/// whatever the most recently awoken instance assigned.
		/// </summary>
		private static GameObject _passiveAbilitySortWindowPrefab;

		public static GameObject passiveAbilitySortWindowPrefab { get { return _passiveAbilitySortWindowPrefab; } }

		[SerializeField]
		private GameObject _equipPassivesListGO;

		[SerializeField]
		private GameObject _havePassivesListGO;

		[SerializeField]
		private GameObject _sortButtonGO;

		/// <summary>
		/// Sort type handed to PassiveAbilitySortWindow.SortBy by GetItemList, so both lists follow
		/// the same order.
		/// </summary>
		private int _currentSortType;

		[SerializeField]
		private UnityEngine.UI.Text _setPassiveAbilitiesNumValue;

		/// <summary>
		/// True once the user has equipped or unequipped something since the last save or unit
		/// load; ConfirmSaveChange reads it to decide whether to save first.
		/// </summary>
		private bool _isChange;

		[SerializeField]
		private UnityEngine.UI.Image[] _emptyListItems;

		[SerializeField]
		private Material _grayScale;

		[SerializeField]
		private GameObject _unitChangeArrowsGO;

		/// <summary>
		/// Read by OnClickReturnButton; Initialize overwrites it, and any value other than the two
		/// checked names returns to the main menu.
		/// </summary>
		private string _returnScene = "PartyList";


		/// <summary>
		/// Held-list items in creation order; UpdateHavePassiveAbilitiesList rebinds them by index
		/// instead of recreating them, so its length must match the ability count.
		/// </summary>
		private List<Scenes.UnitMenu.PassiveAbilitiesList.PassiveAbilitiesListItem> _havePassivesListItemsList = new List<Scenes.UnitMenu.PassiveAbilitiesList.PassiveAbilitiesListItem>();

		protected override void Awake()
		{
			base.Awake();
			PassiveAbilityChangeSceneController._passiveAbilitySortWindowPrefab = this.__passiveAbilitySortWindowPrefab;
			// Each overlay menu button is routed through ConfirmSaveChange while this scene is
			// shown, so leaving by the menu saves pending edits first; onBeforeQuit clears all of
			// these hooks again.
			onBeforeEnter += delegate()
			{
				SceneLoader.Instance.SetOnClickMainMenuButtonAction(OnClickHomeButton);
				SceneLoader.Instance.SetOnClickItemMenuButtonAction(OnClickItemButton);
				SceneLoader.Instance.SetOnClickUnitMenuButtonAction(OnClickUnitButton);
				SceneLoader.Instance.SetOnClickSchoolMenuButtonAction(OnClickSchoolButton);
				SceneLoader.Instance.SetOnClickShopMenuButtonAction(OnClickShopButton);
				SceneLoader.Instance.SetOnClickSummonMenuButtonAction(OnClickSummonButton);
				SceneLoader.Instance.SetOnClickHeroineMenuButtonAction(OnClickHeroineButton);
				SceneLoader.Instance.SetOnClickSoloButtonAction(OnClickSoloButton);
				SceneLoader.Instance.SetOnClickRaidButtonAction(OnClickRaidButton);
				SceneLoader.Instance.SetOnClickPowerConfirmButtonAction(OnClickPowerConfirmButton);
				SceneLoader.Instance.SetOnClickRaidWatchButtonAction(OnClickRaidWatchButton);
				SceneLoader.Instance.SetOnClickOtherMenuButtonAction(OnClickOtherMenuButton);
				SceneLoader.Instance.SetOnClickFormationMenuButtonAction(OnClickFormationMenuButton);
				SceneLoader.Instance.SetOnClickEquipmentMenuButtonAction(OnClickEquipmentMenuButton);

				// Each entry resets to the default sort. The portrait texture was already loaded
				// through BuildLoadAsseBundleNameList, so unit switching is allowed at once.
				this._currentSortType = PassiveAbilitySortWindow.SORT_TYPE_DEFAULT;
				this.SetSortButtonLavel(PassiveAbilitySortWindow.SORT_TYPE_DEFAULT_LABEL);
				isEndLoadFacePaper = true;

				SetUnitInfo();
				// InstantiatePassiveAbilities also creates equipped items; the following update
				// destroys those children and builds them again, and it sets the equipped-count
				// text.
				InstantiatePassiveAbilities();
				UpdateEquipPassiveAbilitiesList();
			};
			onBeforeQuit += delegate()
			{
				SceneLoader.Instance.SetOnClickMainMenuButtonAction(null);
				SceneLoader.Instance.SetOnClickItemMenuButtonAction(null);
				SceneLoader.Instance.SetOnClickUnitMenuButtonAction(null);
				SceneLoader.Instance.SetOnClickSchoolMenuButtonAction(null);
				SceneLoader.Instance.SetOnClickShopMenuButtonAction(null);
				SceneLoader.Instance.SetOnClickSummonMenuButtonAction(null);
				SceneLoader.Instance.SetOnClickHeroineMenuButtonAction(null);
				SceneLoader.Instance.SetOnClickSoloButtonAction(null);
				SceneLoader.Instance.SetOnClickRaidButtonAction(null);
				SceneLoader.Instance.SetOnClickPowerConfirmButtonAction(null);
				SceneLoader.Instance.SetOnClickRaidWatchButtonAction(null);
				SceneLoader.Instance.SetOnClickOtherMenuButtonAction(null);
				SceneLoader.Instance.SetOnClickFormationMenuButtonAction(null);
				SceneLoader.Instance.SetOnClickEquipmentMenuButtonAction(null);
			};
			onReturnButtonClickDefault = OnClickReturnButton;
		}

		/// <summary>戻るボタンタップイベント </summary>
		private void OnClickReturnButton()
		{
			// Each branch calls a loader that itself goes through ConfirmSaveChange, so unsaved
			// edits are saved before the scene changes.
			if (_returnScene == "PartyList")
			{
				LoadPartyList(); // キャラクター一覧へ実行
			}
			else if (_returnScene == "UnitDetail")
			{
				LoadUnitDetail(); // キャラクター詳細へ実行
			}
			else
			{
				LoadMainMenu(); // ホーム画面へ実行
			}
		}

		/// <summary>ホームボタンをクリックした際のイベント </summary>
		private void OnClickHomeButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickMainMenuButtonDefault);
		}

		/// <summary>学校ボタンをクリックした際のイベント </summary>
		private void OnClickSchoolButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickSchoolMenuButtonDefault);
		}

		/// <summary>育成ボタンをクリックした際のイベント </summary>
		private void OnClickUnitButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickUnitMenuButtonDefault);
		}

		/// <summary>アイテムボタンをクリックした際のイベント </summary>
		private void OnClickItemButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickItemMenuButtonDefault);
		}

		/// <summary>召喚ボタンをクリックした際のイベント </summary>
		private void OnClickSummonButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickSummonMenuButtonDefault);
		}

		/// <summary>購入ボタンをクリックした際のイベント </summary>
		private void OnClickShopButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickShopMenuButtonDefault);
		}

		/// <summary> ヒロインボタンをタップした際に呼ばれる </summary>
		private void OnClickHeroineButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickHeroineMenuButtonDefault);
		}

		/// <summary> ソロボタンをタップした際に呼ばれる </summary>
		private void OnClickSoloButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickSoloButtonDefault);
		}

		/// <summary> レイドボタンをタップした際に呼ばれる </summary>
		private void OnClickRaidButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickRaidButtonDefault);
		}

		/// <summary> 戦力確認ボタンをタップした際に呼ばれる </summary>
		private void OnClickPowerConfirmButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickPowerConfirmButtonDefault);
		}

		/// <summary> レイド履歴ボタンをタップした際に呼ばれる </summary>
		private void OnClickRaidWatchButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickRaidWatchButtonDefault);
		}

		/// <summary> その他ボタンをタップした際に呼ばれる </summary>
		private void OnClickOtherMenuButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickOtherMenuButtonDefault);
		}

		/// <summary>編成ボタンをクリックした際のイベント </summary>
		private void OnClickFormationMenuButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickFormationButtonDefault);
		}

		/// <summary>装備ボタンをクリックした際のイベント </summary>
		private void OnClickEquipmentMenuButton()
		{
			ConfirmSaveChange(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickEquipmentButtonDefault);
		}

		/// <summary> キャラクター一覧に遷移する </summary>
		private void LoadPartyList()
		{
			ConfirmSaveChange(() =>
			{
				// 編成している対象のキャラを一覧用アセットバンドルに含める
				SceneLoader.Instance.LoadSceneAsync("PartyList"
					, (SceneControllerBase controller) =>
					{
						var loadController = controller as PartyListSceneController;
						// The first callback runs before the PartyList scene loads, so its asset
						// bundle list can be built from the party.
						loadController.BuildLoadAsseBundleNameListFromParty();
					}, null);
			});
		}

		/// <summary> メインメニューに戻る </summary>
		public void LoadMainMenu()
		{
			ConfirmSaveChange(() =>
			{
				MainMenuSceneController.Load();
			});
		}

		/// <summary> キャラクター詳細画面に遷移する </summary>
		public void LoadUnitDetail()
		{
			ConfirmSaveChange(() =>
			{
				UnitDetailSceneController.Load(_unitVO, null, null, false);
			});
		}

		/// <summary>保存確認を行うかどうか </summary>
		private void ConfirmSaveChange(Action callback)
		{
			// When Save finds the equipped count above the limit, it only shows the caution
			// message and never calls callback, so the navigation does not happen. Otherwise
			// callback runs after the server replies.
			if (_isChange)// 変更したとき
			{
				Save(callback);// 保存処理をして
			}
			else
			{
				callback();
			}
		}

		/// <summary>画面初期化処理 </summary>
		/// <param name="unitVO">ユニットVo</param>
		/// <param name="returnScene">戻り先の画面</param>
		public void Initialize(UnitVO unitVO, List<UnitVO> unitVOList, string returnScene)
		{
			_unitVO = unitVO;
			_unitVOList = unitVOList;
			_returnScene = returnScene;

			// Arrows appear only when there is more than one unit to cycle through. With one unit
			// or none, the index is forced to 0.
			if (unitVOList != null && unitVOList.Count > 1)
			{
				_currentUnitIndex = _unitVOList.IndexOf(_unitVO);
				_unitChangeArrowsGO.SetActive(true);
			}
			else
			{
				_currentUnitIndex = 0;
				_unitChangeArrowsGO.SetActive(false);
			}
		}

		/// <summary> キャラクター情報を画面に設定する </summary>
		private void SetUnitInfo()
		{

			var unitInfoGO = this.transform.FindDeep("UnitInfo").gameObject;
			var unitInfo = unitInfoGO.GetComponent<UnitInfoGameObject>();
			unitInfo.SetData(_unitVO);
			unitInfo.SetCharNameVertical(); // 縦書きに
			// Expects the portrait texture to be in assetBundleNameToAssetMap under
			// face_paper_image_path already, either from the scene's initial bundle list or from
			// LoadFacePaperAsync.
			unitInfoGO.FindDeep("UnitPaper").GetComponent<UnityEngine.UI.RawImage>().texture = assetBundleNameToAssetMap[_unitVO.face_paper_image_path] as Texture2D;
		}

		private void InstantiatePassiveAbilities()
		{
			var passiveAbilityVOList = this.GetItemList();

			// 装備上限を超える枠をグレースケールにする
			for (int i = 0; i < MAX_EQUIPABLE_NUM; i++)
			{
				// Slot i is usable only while i+1 is at most passive_limit_count. Example: with a
				// limit of 2, slots 0 and 1 get no material and slot 2 gets the grayscale
				// material.
				if (i + 1 > _unitVO.passive_limit_count)
				{
					_emptyListItems[i].material = _grayScale;
				}
				else
				{
					_emptyListItems[i].material = null;
				}
			}
			// Every ability gets a held-list item; equipped ones also get an equipped-list item.
			passiveAbilityVOList.ForEach(passiveAbilityVO =>
			            {
				InstantiateItemInHaveList(passiveAbilityVO);
				if (passiveAbilityVO.is_set)
				{
					this.InstantiateItemInEquipList(passiveAbilityVO);
				}
			});
		}

		private void InstantiateItemInHaveList(PassiveAbilityVO passiveAbilityVO)
		{
			var itemTransform = GameObject.Instantiate(_passivesListItemPrefab).transform;
			itemTransform.transform.SetParent(_havePassivesListGO.transform, false);

			var listItem = itemTransform.GetComponent<Scenes.UnitMenu.PassiveAbilitiesList.PassiveAbilitiesListItem>();
			_havePassivesListItemsList.Add(listItem);
			listItem.SetData(passiveAbilityVO, false);

			// 左側リストクリック時の動作
			listItem.onClick = (argPassiveAbilityVO) =>
			{
				// The handler receives the item's own VO. Equipping only succeeds while the
				// equipped count is below the unit's limit; at the limit the caution message plays
				// and nothing changes.
				if (argPassiveAbilityVO.is_set)
				{
					return; // セット済みは何もしない
				}

				if (PassiveAbilityVO.GetEquipPassivesNum(_unitVO) < _unitVO.passive_limit_count)
				{
					argPassiveAbilityVO.is_set = true;
					this.UpdateHavePassiveAbilitiesList();
					this.UpdateEquipPassiveAbilitiesList();
					_isChange = true;
				}
				else
				{
					ShowCautionMessage();
				}
			};
		}

		private void UpdateEquipPassiveAbilitiesList()
		{
			// Throws away every equipped-list child and rebuilds the list from is_set in the
			// current sort order, then shows the count as equipped/limit, e.g. "2/3".
			foreach (Transform item in _equipPassivesListGO.transform)
			{
				GameObject.Destroy(item.gameObject);
			}
			// リスト作る

			var passiveAbilityVOList = this.GetItemList();
			for (int i = 0; i < passiveAbilityVOList.Count; i++)
			{
				var passiveAbilityVO = passiveAbilityVOList[i];
				if (passiveAbilityVO.is_set)
				{
					this.InstantiateItemInEquipList(passiveAbilityVO);
				}
			}

			// 装備数表示更新
			_setPassiveAbilitiesNumValue.text = PassiveAbilityVO.GetEquipPassivesNum(_unitVO) + "/" + _unitVO.passive_limit_count;
		}

		private void RemoveEquipPassiveAbilitiesList()
		{
			// Unequipping hides items whose VO is no longer set rather than destroying them, which
			// keeps the rest in place; they are only destroyed on the next full rebuild.
			foreach (Transform item in _equipPassivesListGO.transform)
			{
				var listItem = item.GetComponent<Scenes.UnitMenu.PassiveAbilitiesList.PassiveAbilitiesListItem>();
				if (!listItem.passiveAbilityVO.is_set)
				{
					listItem.gameObject.SetActive(false); // 非表示にする
					listItem.SetOnLongTapCallBack(null);
				}
			}
			// 装備数表示更新
			_setPassiveAbilitiesNumValue.text = PassiveAbilityVO.GetEquipPassivesNum(_unitVO) + "/" + _unitVO.passive_limit_count;
		}

		private void InstantiateItemInEquipList(PassiveAbilityVO passiveAbilityVO)
		{
			var itemTransform = GameObject.Instantiate(_passivesListItemPrefab).transform;
			itemTransform.SetParent(_equipPassivesListGO.transform, false);

			var listItem = itemTransform.GetComponent<Scenes.UnitMenu.PassiveAbilitiesList.PassiveAbilitiesListItem>();
			listItem.SetData(passiveAbilityVO, true);
			// 右側リストクリック時の動作
			listItem.onClick = argPassiveAbilityVO =>
			{
				// Clears the flag and any caution message, rebinds the held list so the item shows
				// as not set, then hides the matching equipped item.
				argPassiveAbilityVO.is_set = false;
				this.HideCautionMessage();
				this.UpdateHavePassiveAbilitiesList();
				this.RemoveEquipPassiveAbilitiesList();
				_isChange = true;
			};
		}

		private void UpdateHavePassiveAbilitiesList()// 所持リストを更新
		{
			var allIndex = 0;
			var itemCount = _havePassivesListItemsList.Count;
			var items = this.GetItemList();

			// Rebinds existing held items in sorted order. Item i takes the i-th sorted ability,
			// so a reorder changes what each row shows without new objects. More abilities than
			// items throws.
			for (; allIndex < items.Count; allIndex++)
			{
				var passiveAbilityVO = items[allIndex];

				if (itemCount <= allIndex)
				{
					throw new Exception("overflow _havePassivesListItemsList.Count allIndex:" + allIndex + "name" + items[allIndex].name );
				}
				_havePassivesListItemsList[allIndex].SetData(passiveAbilityVO, false);
			}
		}

		/// <summary> 警告メッセージを表示する </summary>
		private void ShowCautionMessage()
		{
			// エフェクト付きで表示する
			GameObject cautionMessage = transform.FindDeep("CautionMessage").gameObject;
			GameObject text = cautionMessage.FindDeep("Text").gameObject;
			// Both the background and its text carry AlphaFadeOut, and each is played separately.
			cautionMessage.GetComponent<AlphaFadeOut>().PlayFadeOut();
			text.GetComponent<AlphaFadeOut>().PlayFadeOut();
		}

		/// <summary> 警告メッセージを隠す </summary>
		private void HideCautionMessage()
		{
			GameObject cautionMessage = transform.FindDeep("CautionMessage").gameObject;
			GameObject text = cautionMessage.FindDeep("Text").gameObject;
			// Completes the fade at once so a caution still showing disappears.
			cautionMessage.GetComponent<AlphaFadeOut>().ForceCompleteAlphaFadeOutTween();
			text.GetComponent<AlphaFadeOut>().ForceCompleteAlphaFadeOutTween();
		}

		/// <summary>ソートボタンをクリックした際のイベント </summary>
		public void OnClickSortButton()
		{
			WindowManager.OpenWithModal(
				PassiveAbilitySortWindow.Build((selectedSortType, selectedSortLabel) =>
				{
					// The have list is rebound and the equip list rebuilt so that both reflect the
					// newly chosen order.
					this._currentSortType = selectedSortType;
					this.SetSortButtonLavel(selectedSortLabel);
					this.UpdateHavePassiveAbilitiesList();
					this.UpdateEquipPassiveAbilitiesList();
				}));
		}

		/// 技画面の切り替えボタンが押されたら技画面に切り替える
		public void OnClickToActiveAbilityButton()
		{
			ConfirmSaveChange(() =>
			{
				// The first callback registers the unit's portrait bundle before loading. The
				// second passes on the unit, the cycling list and the return scene, so back
				// navigation from the active-ability screen keeps the same target.
				SceneLoader.Instance.LoadSceneAsync("ActiveAbilityChange", (SceneControllerBase controller) =>
				{
					var loadController = controller as ActiveAbilityChangeSceneController;
					loadController.BuildLoadAsseBundleNameList(_unitVO);
				}, (SceneControllerBase controller) =>
				{
					var loadController = controller as ActiveAbilityChangeSceneController;
					loadController.Initialize(_unitVO, _unitVOList, _returnScene);
				});
			});
		}

		/// <summary>現在の装備スキルを保存する </summary>
		/// <param name="onFinish">サーバーからのコールバック</param>
		public void Save(Action onFinish = null)
		{
			// A count above the limit blocks saving. A count of zero uses the separate unset-all
			// request; otherwise the codes of every set ability are sent together.
			if (PassiveAbilityVO.GetEquipPassivesNum(_unitVO) <= _unitVO.passive_limit_count)
			{
				if (PassiveAbilityVO.GetEquipPassivesNum(_unitVO) == 0)
				{
					UnSetAllPassiveAbility(onFinish);
				}
				else
				{
					List<int> passiveAbilityCodes = _unitVO.passive_abilities.Where(_passive => _passive.is_set).Select(_passive => _passive.code).ToList();
					App.proxy.unitProxy.UpdateAllPassiveAbility(passiveAbilityCodes, _unitVO,
					() =>
					{
						HideCautionMessage();
						if (onFinish != null)
						{
							onFinish();
						}
					});
				}
				// The flag is cleared as soon as the request is issued, before the server callback
				// runs.
				_isChange = false;
			}
			else // 装備上限を超えている
			{
				ShowCautionMessage();
			}
		}

		private void UnSetAllPassiveAbility(Action onFinish = null)
		{
			App.proxy.unitProxy.UnSetAllPassiveAbility(_unitVO, () =>
			{
				this.HideCautionMessage();
				// Unlike the update path, this callback also refreshes both lists before onFinish.
				this.UpdateHavePassiveAbilitiesList();
				this.UpdateEquipPassiveAbilitiesList();
				if (onFinish != null)
				{
					onFinish();
				}
			});
		}

		/// <summary>ソートした一覧を作成する </summary>
		/// <returns>ソートしたパッシブリスト</returns>
		private List<PassiveAbilityVO> GetItemList()
		{
			// Without any passive abilities the lists simply come out empty.
			if (_unitVO.passive_abilities != null)
			{
				return PassiveAbilitySortWindow.SortBy(this._currentSortType, _unitVO.passive_abilities);
			}
			else
			{
				return new List<PassiveAbilityVO>();
			}
		}

		/// ソートボタンに表示している文字を変更する
		private void SetSortButtonLavel(string text)
		{
			_sortButtonGO.FindDeep("Text").GetComponent<UnityEngine.UI.Text>().text = text;
		}

		protected override void OnQuitCompleteLocal()
		{
			// Clearing here destroys the items of both lists when the scene finishes quitting.
			Dispose();
		}

		public void OnClickLeft()
		{
			// Switching waits for ConfirmSaveChange, so pending edits are saved before the next
			// unit replaces _unitVO.
			if (IsAbleToChangeUnit())
			{
				ConfirmSaveChange(() =>
				{
					ChangeUnit(false); // 前のキャラクターへ
				});
			}
		}

		public void OnClickRight()
		{
			if (IsAbleToChangeUnit())
			{
				ConfirmSaveChange(() =>
				{
					ChangeUnit(true); // 次のキャラクターへ
				});
			}
		}



		private bool IsAbleToChangeUnit()
		{
			// Blocks switching while a portrait load started by ChangeUnit is still pending.
			if (!isEndLoadFacePaper)
			{
				return false;
			}

			if (_unitVOList.Count <= 1 || _currentUnitIndex < 0)
			{
				return false;
			}
			return true;
		}
			/// <summary>
			/// Set false in ChangeUnit and true at the end of LoadFacePaperAsync, so only one unit
			/// switch is in flight at a time.
			/// </summary>
			private bool isEndLoadFacePaper = true;

		private void ChangeUnit(bool plus)
		{
			isEndLoadFacePaper = false;
			var tmpIndex = 0;

			if (plus)
			{
				// The index wraps in both directions. With 4 units, +1 from 3 gives 4 % 4 = 0, and
				// -1 from 0 gives (0 + 4 - 1) % 4 = 3.
				tmpIndex = (_currentUnitIndex + 1) % _unitVOList.Count;
			}
			else
			{
				tmpIndex = (_currentUnitIndex + _unitVOList.Count - 1) % _unitVOList.Count;
			}


			// State changes only in the server callback: the edit flag resets, the lists are
			// rebuilt for the new unit, and SetUnitInfo runs after the portrait is loaded.
			App.proxy.unitProxy.LoadUnitSelf(_unitVOList[tmpIndex].id, () => {
				_isChange = false; // 変更がない状態にする
				this._unitVO = _unitVOList[tmpIndex];
				_currentUnitIndex = tmpIndex;

				ClearAllPassiveAbilitiesList(); // リストを消して
				InstantiatePassiveAbilities(); // 作り直す
				UpdateEquipPassiveAbilitiesList();
				StartCoroutine(LoadFacePaperAsync(_unitVO.face_paper_image_path, SetUnitInfo));
				ToolTipManager.CloseAll();
			});

		}

		/// <summary>サーバーから受け取った立ち絵のパスから立ち絵をダウンロードし画面に設定する。
		/// </summary>
		/// <param name="path">立ち絵のパス</param>
		private IEnumerator LoadFacePaperAsync(string path, Action onLoadEndCallback)
		{
			// Skips loading when the texture is already cached. The second check after the await
			// stops a value that arrived meanwhile from being replaced. The bundle is unloaded
			// once its texture has been taken out.
			if (!assetBundleNameToAssetMap.Keys.Contains(path))
			{
				AssetBundleVO assetBundleVO = null;
				if (AssetBundleManager.FindVO(path, out assetBundleVO))
				{
					// アセットバンドル読み込み
					var op = AssetBundleManager.LoadAssetAsync(assetBundleVO);
					yield return StartCoroutine(op);

					if (op.IsDone())
					{
						var asset = op.GetAsset<Texture2D>();
						if (!assetBundleNameToAssetMap.Keys.Contains(path))
						{
							assetBundleNameToAssetMap[path] = asset;
						}
						AssetBundleManager.UnloadAssetBundle(assetBundleVO.asset_bundle_name);
					}
				}
				else
				{
					//当該アセット名がキーと一致する情報が見つからない場合。
					Debug.logger.LogError("Error", "not found asset bundle: " + path + "");
				}
			}
			// The callback and the flag reset run whether or not the asset was found or loaded.
			if (onLoadEndCallback != null)
			{
				onLoadEndCallback();
			}

			isEndLoadFacePaper = true;
		}

		private void ClearAllPassiveAbilitiesList()
		{
			foreach (Transform item in _equipPassivesListGO.transform)
			{
				GameObject.Destroy(item.gameObject);
			}
			foreach (Transform item in _havePassivesListGO.transform)
			{
				GameObject.Destroy(item.gameObject);
			}
			// Emptying the index-based held list keeps UpdateHavePassiveAbilitiesList from binding
			// to destroyed items after a rebuild.
			this._havePassivesListItemsList.Clear();
		}

		public override void Dispose()
		{
			base.Dispose();
			ClearAllPassiveAbilitiesList();
		}

		/// <summary> SceneController.Load時に呼ばれる。読み込むアセットバンドル名のリストを構築する </summary>
		/// <param name="unitVO">キャラクター情報</param>
		public void BuildLoadAsseBundleNameList(UnitVO unitVO)
		{
			// Adds the portrait path so the texture is in assetBundleNameToAssetMap by the time
			// SetUnitInfo reads it on entry.
			loadAssetBundleNameList.Add(unitVO.face_paper_image_path);
		}
	}
}
