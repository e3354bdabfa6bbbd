/*
 * Shows the player's parties as carousel pages, one to three depending on the player's carrier
 * value, with four unit slots each, and routes slot, button and menu taps to other scenes. The
 * static Load fetches party data through the unit proxy, then loads the scene: the first callback
 * queues the asset paths that are later read back as keys of assetBundleNameToAssetMap, and the
 * second stores the data and the starting page through Initialize. Each time the scene is entered,
 * RemoveContents and BuildContents rebuild the _unitGOs slot grid and the page indicator, and
 * SetParty fills the grid. Menu taps send the selected page index to the server through
 * UpdateCurrentParty before running the overlay's default action.
 */
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.SceneController;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Jalriren.SceneController
{
	public class PartyListSceneController : SceneControllerBase
	{
		/// <summary>
		/// Slots per party; each _unitGOs row has this many entries, indexed 0 to 3.
		/// </summary>
		public const int MAX_MY_UNIT_NUM = 4;
		/// <summary>
		/// Number of carousel pages that BuildContents allocates; the carrier value decides how
		/// many of them are active.
		/// </summary>
		public const int MAX_PARTY_NUM = 3;
		public const int PLAYER_UNIT_INDEX = 0;
		public const int RENTAL_UNIT_INDEX = 4;

		public override string sceneName { get { return "PartyList"; } }
		public override string explainText { get { return string.Empty; } }

		/// <summary>
		/// Created by BuildContents from one of the indicator prefabs, so it stays unset until the
		/// first enter has built the contents.
		/// </summary>
		private UIIndicator _uiIndicator;
		[SerializeField]
		private CarouselRect _partyCarouselRect;
		[SerializeField]
		private UnitFaceIcon _unitFaceIcon;

		/// <summary>
		/// SetParty adds one list per party, empty for inactive pages, so the list position matches
		/// the party index; RemoveContents clears it.
		/// </summary>
		private List<List<int>> _inPartyUnitIds = new List<List<int>>();	// 配置されている式姫のidのリスト

		private List<PartyVO> _partyVOList = new List<PartyVO>();
		public List<PartyVO> partyVOList
		{
			get { return _partyVOList; }
			set { _partyVOList = value; }
		}

		/// <summary>
		/// Set by Initialize, replaced by OnSelectedPartyChangedCallBack on page changes, and sent
		/// to the server by UpdateCurrentParty and the equip and passive ability handlers.
		/// </summary>
		private int _currentItemIndex; // 表示されるページ
		/// <summary>
		/// Page to slide back to when a page change is rejected.
		/// </summary>
		private int _oldCurrentItemIndex = -1;

		/// <summary>
		/// Starts false, so page-change callbacks that arrive before the first onBeforeEnter
		/// finishes are ignored.
		/// </summary>
		private bool _firstPartyFoceFixed; // 確認ボタンが1回目にFixedが出ないので、強制的に一回目を有効にしている

		// カルーセル表示されるそれぞれのプレハブ
		[SerializeField]
		private GameObject		_innerScrollView1GO;
		[SerializeField]
		private GameObject		_innerScrollView2GO;
		[SerializeField]
		private GameObject		_innerScrollView3GO;

		// UIIndicatorのプレファブ
		[SerializeField]
		private GameObject		_uiIndicator1Prefab;
		[SerializeField]
		private GameObject		_uiIndicator2Prefab;
		[SerializeField]
		private GameObject		_uiIndicator3Prefab;

		// (hierarchy index) [0]party [1~4]ユニット
		public List<GameObject[]> _unitGOs = new List<GameObject[]>();

		protected override void Awake() {
			base.Awake();

			// RemoveContents must run before BuildContents: it destroys the previous indicator and
			// empties _unitGOs, otherwise new rows would be appended after old ones and party
			// indexes would point at stale rows.
			onBeforeEnter += () => {

				RemoveContents();
				BuildContents();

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

				// Moves the carousel straight to the stored page before slots are filled, and
				// before _firstPartyFoceFixed enables page validation, so this jump is not checked
				// as a user page change.
				_partyCarouselRect.SetForceIndexPosition(_currentItemIndex);
				SetParty ();

				// Only assigns the handler when none is set, so an existing handler on the
				// indicator is kept.
				if (_uiIndicator.onChangeCurrentPage == null) {
					_uiIndicator.onChangeCurrentPage = OnSelectedPartyChangedCallBack;
				}

				_firstPartyFoceFixed = true;

				if(App.core.playerVO.is_tutorial) {
					SceneLoader.Instance.EnterOverlay();
				}

				// Runs last because it reads partyVOList and the loaded face icon asset.
				InitializeSupportUnitFaceIcon();
			};

			// Clears every handler registered on enter, so the loader does not call back into this
			// controller once the scene is left.
			onBeforeQuit += () => {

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
		}

		public static void Load(int firstPartyIndex)
		{
			// Party units and then party info are loaded first; the scene load starts only after
			// both proxy calls complete, and the resulting list is shared by both scene callbacks.
			App.proxy.unitProxy.LoadSelfPartyUnits(() => {
				App.proxy.unitProxy.LoadSelfPartyUnitsInfo((List<PartyVO> PartyVOList) => {

					// The first callback queues asset paths before assets are loaded; the second
					// hands the same list and the requested page to Initialize.
					SceneLoader.Instance.LoadSceneAsync("PartyList",
												(controller) => {
													var partyListSceneController = controller as PartyListSceneController;
													partyListSceneController.BuildLoadAsseBundleNameList(PartyVOList);
												},
												(controller) => {
													var partyListSceneController = controller as PartyListSceneController;
													partyListSceneController.Initialize(PartyVOList, firstPartyIndex);
												});

                });
			});
		}

		public static void Load()
        {
            Load(-1);
        }

		/// <summary>
		/// Each of these menu handlers sends the selected page to the server first and runs the
		/// overlay's default menu action only after that request completes.
		/// </summary>
		private void OnClickHomeButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickMainMenuButtonDefault);
		}

		private void OnClickSchoolButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickSchoolMenuButtonDefault);
		}

		private void OnClickUnitButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickUnitMenuButtonDefault);
		}

		private void OnClickItemButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickItemMenuButtonDefault);
		}

		private void OnClickSummonButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickSummonMenuButtonDefault);
		}

		private void OnClickShopButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickShopMenuButtonDefault);
		}

		private void OnClickHeroineButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickHeroineMenuButtonDefault);
		}

		private void OnClickSoloButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickSoloButtonDefault);
		}

		private void OnClickRaidButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickRaidButtonDefault);
		}

		private void OnClickPowerConfirmButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickPowerConfirmButtonDefault);
		}

		private void OnClickRaidWatchButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickRaidWatchButtonDefault);
		}

		private void OnClickOtherMenuButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickOtherMenuButtonDefault);
		}

		private void OnClickFormationMenuButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickFormationButtonDefault);
		}

		private void OnClickEquipmentMenuButton()
		{
			UpdateCurrentParty(SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().OnClickEquipmentButtonDefault);
		}

		// パーティ表示更新
		private void UpdateCurrentParty(Action callback)
		{
			// The callback runs inside the proxy's completion handler; the returned party list is
			// not used here.
			App.proxy.unitProxy.UpdateCurrentParty(_currentItemIndex, (List<PartyVO> updatePartyVOList) =>
			{
				callback();
			});
		}

		/// <summary>
		///  [Party画面]を初期化
		/// </summary>
		public void Initialize(List<PartyVO> updatePartyVOList, int firstPartyIndex = -1) {
			// A negative firstPartyIndex means the page comes from the party flagged current: for
			// parties with index 0, 1 and 2 where index 2 is current, _currentItemIndex becomes 2;
			// if none is flagged, it becomes 0.
			partyVOList = updatePartyVOList;
			if (firstPartyIndex < 0) {
				_currentItemIndex = GetStartIndex();
			} else {
				_currentItemIndex = firstPartyIndex;
			}
		}

		/// <summary>
		///  カルーセルのインデックスが変わった時に呼ばれるコールバックメソッド
		/// </summary>
		public void OnSelectedPartyChangedCallBack(int afterChangedPage) {
			// At this point _currentItemIndex still holds the page being left, so both checks
			// below validate that party, not the new one.
			if (!_firstPartyFoceFixed) {
				return;
			}


			// A rejected change still accepts the new page index and remembers the old one, so the
			// dialog's close action can slide the carousel back to where the user came from.
			if (IsDuplicateJobCode()) {
				_oldCurrentItemIndex = _currentItemIndex;
				_currentItemIndex = afterChangedPage;
				WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "同じ式姫は討伐隊に編成できません", () => {
					_partyCarouselRect.SlideToIndexPosition(_oldCurrentItemIndex);
				}));
				return;
			}

			// Only the first party needs at least two placed units; for example, a first party
			// holding just one unit_info entry with a unit_id gives a count of 1 and is rejected.
			if (_currentItemIndex == 0) {
				if (InPatyUnitCount() < 2) {
					_oldCurrentItemIndex = _currentItemIndex;
					_currentItemIndex = afterChangedPage;
					WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "式姫を討伐隊に編成してください", () => {
						_partyCarouselRect.SlideToIndexPosition(_oldCurrentItemIndex);
					}));
					return;
				}
			}

			_currentItemIndex = afterChangedPage;
			return;
		}

		public void SetParty() {
			//partyVOListにはindex:0~0まで入っているが、それをパーティぶんセットし保持しておく
			int partyIndex = 0;
			// Requires BuildContents to have added all three _unitGOs rows, since each party index
			// is used to index that list.
			while (partyIndex < MAX_PARTY_NUM) {
				List<int> inPartyUnitIds = new List<int>();

				// Parties are matched by their index field, not by list position, so partyVOList
				// may be in any order.
				PartyVO partyVO = partyVOList.FirstOrDefault (party => party.index == partyIndex );

				for (int unitIndex = 0; unitIndex < MAX_MY_UNIT_NUM; unitIndex++) {
					// Stays false when the slot has no unit_info entry, the entry lacks unit_id,
					// or no UnitVO matches that id; the slot is then shown as empty.
					bool isSetUnit = false; // Unitを１体でもセットしたか
					// Null slots belong to inactive pages and are skipped without any data being
					// set.
					if (_unitGOs[partyIndex][unitIndex] == null) {
						continue;
					}

					// Each unit_info entry maps "unit_index" to a slot number and optionally
					// "unit_id" to a unit id; the first entry whose slot number equals this slot
					// is used.
					Dictionary<string,int> unit_info = partyVO.unit_info.FirstOrDefault(unit => unit["unit_index"] == unitIndex);
					if (unit_info != null && unit_info.ContainsKey("unit_id")) {
						// パーティのIndexの正しいところにUnitVOがあれば表示する
						App.core.unitVOs.Where (unitVO => (unit_info.ContainsKey ("unit_id")) && (unit_info ["unit_id"] == unitVO.id)).ForEach (unitVO => {
							isSetUnit = true;
							Debug.Log(unitVO.name);
							SetUnitData (_unitGOs [partyIndex] [unitIndex], unitVO);	// パーティに追加
							SetCharChipData (_unitGOs [partyIndex] [unitIndex], unitVO);
							inPartyUnitIds.Add(unitVO.id);
						});
					}

					if (isSetUnit == false) {
						// 空のデータを追加でセットする
						SetUnitData (_unitGOs [partyIndex] [unitIndex], null);
						SetCharChipData (_unitGOs [partyIndex] [unitIndex], null);
					}
				}

				// Added once per party, including inactive ones, so _inPartyUnitIds stays aligned
				// with party indexes 0 to 2.
				_inPartyUnitIds.Add (inPartyUnitIds);
				partyIndex++;
			}
		}

		/// <summary>
		/// A null unit hides every action button; otherwise the avatar button shows only for
		/// non-player units and the InChange mark only while IsAvatar is true.
		/// </summary>
		private void SetUnitData(GameObject go, UnitVO unitVO) {	// null も受け取れます
			Texture2D faceImageTexture2D = null;
			if (unitVO == null) {
				go.FindDeep("EquipButton", true).SetActive(false);
				go.FindDeep("SkillButton", true).SetActive(false);
				go.FindDeep("AbilityButton", true).SetActive(false);
				go.FindDeep("AvatarButton", true).SetActive(false);
				go.FindDeep("InChange", true).SetActive(false);

			} else

			{
				go.FindDeep("EquipButton", true).SetActive(true);
				go.FindDeep("SkillButton", true).SetActive(true);
				go.FindDeep("AbilityButton", true).SetActive(true);

				//主人公以外はアバターボタンを出す。
				go.FindDeep("AvatarButton", true).SetActive(!unitVO.player_unit_flg);
				//アバター中は交換マークを出す
				go.FindDeep("InChange", true).SetActive(unitVO.IsAvatar());
				// The face image path is one of those queued in BuildLoadAsseBundleNameList or
				// BuildLoadAsseBundleNameListFromParty.
				faceImageTexture2D = (Texture2D)assetBundleNameToAssetMap[unitVO.face_paper_image_path];
			}

			// Empty slots receive a null unit and a null texture.
			go.FindDeep("PartyUnit", false).GetComponent<PartyUnitInfo>().SetData(unitVO, faceImageTexture2D, null);
		}

		//サークルチップとクラス配色をセットする
		private void SetCharChipData(GameObject go, UnitVO unitVO) {

			GameObject movieClip = go.FindDeep ("MovieClip", true);
			Image backgroundImage = go.FindDeep ("Area", false).GetComponent<Image> ();
			//判別用クラスコードが指定されているか、チップのデータロードが出来ているか
			if (unitVO == null || !assetBundleNameToAssetMap.ContainsKey (unitVO.chip_path)) {
				movieClip.SetActive (false);
				backgroundImage.color = UIConstValues.COLOR_JOB [0];
				return;
			}
			movieClip.SetActive (true);

			GameObject chipGO = (GameObject)assetBundleNameToAssetMap [unitVO.chip_path];

			// Player units get a HeroineMovieClip and other units a ShikihimeMovieClip; the
			// component is added only when missing, so later enters reuse it and just
			// re-initialize it.
			if (unitVO.player_unit_flg) {
				var heroineMovieClip = movieClip.GetComponent<global::Jalriren.SwfMovieClip.HeroineMovieClip> ();

				if (heroineMovieClip == null) {
					heroineMovieClip = movieClip.AddComponent<global::Jalriren.SwfMovieClip.HeroineMovieClip> ();
				}

				heroineMovieClip.Initialize (chipGO.GetComponent<global::Jalriren.SwfMovieClip.MovieClipAsset> ());
				heroineMovieClip.GotoAndPlay ("stay_f");
			} else {
				var shikihimeMovieClip = movieClip.GetComponent<global::Jalriren.SwfMovieClip.ShikihimeMovieClip> ();

				if(shikihimeMovieClip == null) {
					shikihimeMovieClip = movieClip.AddComponent<global::Jalriren.SwfMovieClip.ShikihimeMovieClip> ();
				}
		
				shikihimeMovieClip.Initialize(chipGO.GetComponent<global::Jalriren.SwfMovieClip.MovieClipAsset>());
				shikihimeMovieClip.GotoAndPlay("stay_f");
			}

			//背景をクラス配色にする
			backgroundImage.color = UIConstValues.COLOR_JOB [unitVO.job_kind];
		}

		/// <summary>
		/// Raises the quit complete local event.
		/// DisposeだとprefabごとDestroyされてしまうので注意
		/// </summary>
		protected override void OnQuitCompleteLocal() {
			Dispose();
		}

		public override void Dispose() {
			// The indicator's page handler is cleared both before and after base.Dispose.
			_uiIndicator.onChangeCurrentPage = null;
			base.Dispose();
			_uiIndicator.onChangeCurrentPage = null;
		}

		/// <summary>
		/// ユニットのAssetBundleのPathを取得してリストへ格納する。
		/// </summary>
		public void BuildLoadAsseBundleNameList(List<PartyVO> partyVOList) {

			// Queues the chip and face image paths of every unit whose in_party flag is set,
			// regardless of which party it belongs to.
			App.core.unitVOs.Where ((unitVO) => unitVO.in_party).ForEach ((unitVO) => {
				loadAssetBundleNameList.Add (unitVO.chip_path);
				loadAssetBundleNameList.Add (unitVO.face_paper_image_path);

				Debug.logger.Log(unitVO.face_paper_image_path);
			});

			//サポートユニットのアイコン
			UnitVO supportUnitVO = App.core.unitVOs.Find(unit => unit.id == partyVOList[0].support_unit_id);
			if (supportUnitVO != null) {
				loadAssetBundleNameList.Add(supportUnitVO.face_icon_image_path);
			}
		}

		// setParty を読んであることが前提
		public void BuildLoadAsseBundleNameListFromParty(List<PartyVO> setPartyVOList = null)
		{
			// The field list is used unless a list is passed; unlike BuildLoadAsseBundleNameList,
			// units are found through the unit_id values in each party's unit_info, and ids with
			// no matching UnitVO are skipped.
			List<PartyVO> loadPartyVOList = partyVOList;
			if (setPartyVOList != null) {
				loadPartyVOList = setPartyVOList;
			}
			loadPartyVOList.ForEach((partyVO) => {
				partyVO.unit_info.Where((unitInfo) => unitInfo.ContainsKey("unit_id")).ForEach((unitInfo) => {
					var unitVO = App.core.unitVOs.FirstOrDefault((vo) => (unitInfo["unit_id"] == vo.id));
					if (unitVO != null) {
						loadAssetBundleNameList.Add(unitVO.chip_path);
						loadAssetBundleNameList.Add(unitVO.face_paper_image_path);
					}
				});
			});

			//サポートユニットのアイコン
			UnitVO supportUnitVO = App.core.unitVOs.Find(unit => unit.id == loadPartyVOList[0].support_unit_id);
			if (supportUnitVO != null) {
				loadAssetBundleNameList.Add(supportUnitVO.face_icon_image_path);
			}
		}

		public void OnClickPartyUnit(int partyIndex, int unitIndex) {
			// Slot 0 of the first party cannot be changed here, and the rental index is rejected
			// as well.
			if (partyIndex == 0 && unitIndex == 0) {
				//「主人公」はここでは外せない
				return;
			} else if (unitIndex == RENTAL_UNIT_INDEX) {//レンタルユニットは変更不可
				return;
			}

			// The list is captured now so the scene-load callback passes the party data as it is
			// at tap time.
			List<PartyVO> nowPartyVOList = partyVOList;
			UnitVO unitVO = _unitGOs [partyIndex] [unitIndex].FindDeep ("PartyUnit", true).GetComponent<PartyUnitInfo> ().unitVO;
			if (unitVO != null && unitVO.IsAvatar ()) {
				// A unit that is currently an avatar requires a Yes answer before the unit select
				// scene opens; any other unit, including an empty slot, opens it directly.
				WindowManager.OpenWithModal (YesNoWindow.Build ("確認", "変化中の式姫を討伐隊から外すと、変化が解けてしまいますがよろしいですか？", delegate {
					SceneLoader.Instance.LoadSceneAsync ("PartyUnitSelect", (controller) => {
						var partyUnitSelectSceneController = controller as PartyUnitSelectSceneController;
						partyUnitSelectSceneController.BuildLoadAsseBundleNameList ();
					}, (controller) => {
						var partyUnitSelectSceneController = controller as PartyUnitSelectSceneController;
						partyUnitSelectSceneController.Initialize (nowPartyVOList, partyIndex, unitIndex);
					});
				},null, "はい","いいえ",true));
			}
			else{
			SceneLoader.Instance.LoadSceneAsync ("PartyUnitSelect", (controller) => {
				var partyUnitSelectSceneController = controller as PartyUnitSelectSceneController;
				partyUnitSelectSceneController.BuildLoadAsseBundleNameList ();
			}, (controller) => {
				var partyUnitSelectSceneController = controller as PartyUnitSelectSceneController;
				partyUnitSelectSceneController.Initialize (nowPartyVOList, partyIndex, unitIndex);
			});
			}
		}

		public void OnClickEquipButton(int partyIndex, int unitIndex) {
			UnitVO unitVO = _unitGOs [partyIndex] [unitIndex].FindDeep ("PartyUnit").GetComponent<PartyUnitInfo> ().unitVO;
			// データがない時
			if (unitVO == null) {
				return;
			}

			// The party's unit list is collected before the asynchronous calls, so later changes
			// to the slots do not affect what EquipChange receives.
			List<UnitVO> unitVOList = GetUnitVOListInParty (partyIndex);

			// サーバから最新の情報を取得します
			App.proxy.unitProxy.UpdateCurrentParty(_currentItemIndex, delegate(List<PartyVO> updatePartyVOList) {
				App.proxy.inventoryProxy.LoadAllEquipments(delegate() {
					SceneLoader.Instance.LoadSceneAsync("EquipChange", (controller) => {
						var equipChangeSceneController = controller as EquipChangeSceneController;
						equipChangeSceneController.BuildLoadAsseBundleNameList();
					}, (controller) => {
						var equipChangeSceneController = controller as EquipChangeSceneController;
						equipChangeSceneController.Initialize(unitVO, unitVOList);
					});
				});
			});
		}

		public void OnClickActiveAbilityButton(int partyIndex, int unitIndex) {

			UnitVO unitVO = _unitGOs[partyIndex][unitIndex].FindDeep( "PartyUnit" ).GetComponent<PartyUnitInfo>().unitVO;
			// データがない時
			if (unitVO == null) {
				return;
			}
			//アクティブスキル変更
			List<UnitVO> unitVOList = GetUnitVOListInParty(partyIndex);
          	// Unlike the equip and passive handlers, this one opens the scene without first saving
          	// the selected page.
          	ActiveAbilityChangeSceneController.LoadScene(unitVO, unitVOList, this.sceneName);
		}

		public void OnClickPassiveAbilityButton(int partyIndex, int unitIndex) {


            UnitVO unitVO = _unitGOs[partyIndex][unitIndex].FindDeep( "PartyUnit" ).GetComponent<PartyUnitInfo>().unitVO;
			// データがない時
			if (unitVO == null) {
				return;
			}

			List<UnitVO> unitVOList = GetUnitVOListInParty(partyIndex);

			// サーバから最新の情報を取得します
			App.proxy.unitProxy.UpdateCurrentParty(_currentItemIndex, delegate(List<PartyVO> updatePartyVOList) {
				App.proxy.unitProxy.LoadUnitSelf(unitVO.id, delegate() {
					SceneLoader.Instance.LoadSceneAsync("PassiveAbilityChange", (controller) => {
						var passiveAbilityChangeSceneController = controller as PassiveAbilityChangeSceneController;
						passiveAbilityChangeSceneController.BuildLoadAsseBundleNameList(unitVO);
					}, (controller) => {
						var passiveAbilityChangeSceneController = controller as PassiveAbilityChangeSceneController;
						passiveAbilityChangeSceneController.Initialize(unitVO, unitVOList, this.sceneName);
					});
				});
			});
		}

		public void OnClickCharChip(int partyIndex, int unitIndex) {

			UnitVO unitVO = _unitGOs[partyIndex][unitIndex].FindDeep( "PartyUnit" ).GetComponent<PartyUnitInfo>().unitVO;
			// データがない時
			if (unitVO == null) {
				return;
			}

			// Relies on SetCharChipData having attached the matching movie clip component to this
			// slot.
			GameObject movieClip = _unitGOs [partyIndex] [unitIndex].FindDeep ("MovieClip", true);
			if (unitVO.player_unit_flg) {
				var heroineMovieClip = movieClip.GetComponent<global::Jalriren.SwfMovieClip.HeroineMovieClip> ();
				// A player unit plays a win animation whose label is built from its job code, for
				// example job code 3 gives "win_f_3"; both branches return to "stay_f" when the
				// animation finishes.
				heroineMovieClip.GotoAndPlay ("win_f_" + unitVO.job_code, false, delegate {
					heroineMovieClip.GotoAndPlay ("stay_f");
				});
			}
			else {
				var shikihimeMovieClip = movieClip.GetComponent<global::Jalriren.SwfMovieClip.ShikihimeMovieClip>();
				shikihimeMovieClip.GotoAndPlay( "win_f", false, delegate {
					shikihimeMovieClip.GotoAndPlay("stay_f");
				});
			}
		}
		
		public void OnClickAvatarButton(int partyIndex, int unitIndex) {

            UnitVO unitVO = _unitGOs [partyIndex] [unitIndex].FindDeep ("PartyUnit").GetComponent<PartyUnitInfo> ().unitVO;

            AvatarChangeSceneController.Load(partyIndex, unitVO);
		}
					
		private void OnLongTapPartyUnit(int partyIndex, int unitIndex) {
			UnitVO unitVO = _unitGOs [partyIndex] [unitIndex].FindDeep ("PartyUnit").GetComponent<PartyUnitInfo> ().unitVO;
			if (unitVO == null) {
				return;
			}

			List<UnitVO> unitVOList = GetUnitVOListInParty(partyIndex);
			// When the detail scene finishes, this scene is reloaded with asset names taken from
			// the party list and no initialize callback.
			UnitDetailSceneController.Load(unitVO, unitVOList, () => {
				SceneLoader.Instance.LoadSceneAsync(sceneName,
					(controller) => {
						var partyListSceneController = controller as PartyListSceneController;
						partyListSceneController.BuildLoadAsseBundleNameListFromParty();
					}, null);
			});
		}

		// パーティ番号からユニット情報（UnitVO）を取得してリストにして返す
		private List<UnitVO> GetUnitVOListInParty(int partyIndex) {
			List<UnitVO> unitVOList = new List<UnitVO> ();
			// Slots are read in slot-index order, not hierarchy order, and empty slots are left
			// out, so for example a party with units in slots 0 and 2 yields a list of two.
			for (int i = 0; i < _unitGOs [partyIndex].Length; i++) {
				UnitVO unitVO = _unitGOs [partyIndex] [i].FindDeep ("PartyUnit").GetComponent<PartyUnitInfo> ().unitVO;
				if (unitVO != null) {
					unitVOList.Add (unitVO);
				}
			}
			return unitVOList;
		}

		// 同じ職業アイコンがないかを確認する
		private bool IsDuplicateJobCode() {
			bool isRepeat = false;
			// Each slot starts at -1; a job code is recorded at its unit_info slot number, so
			// unit_index must lie between 0 and 3.
			int[] compareJobCode = Enumerable.Repeat(-1, MAX_MY_UNIT_NUM).ToArray();

			PartyVO partyVO = GetSelectPartyVO ();
			foreach (Dictionary<string,int> unit_info in partyVO.unit_info) {
				for(int i=0; i<App.core.unitVOs.Count; i++) {
					UnitVO vo = App.core.unitVOs[i];
					if (unit_info.ContainsKey("unit_id") && unit_info["unit_id"] == vo.id) {

						// 既に見比べ済みのjobCodeの中に含まれているか
						if(System.Array.IndexOf(compareJobCode, vo.job_code) >= 0) {
							isRepeat = true;
							break;
						}
						// 見比べたjobCodeをリストに格納
						compareJobCode[unit_info["unit_index"]] = vo.job_code;
					}
				}
			}
			return isRepeat;
		}

		// パーティに配置されているユニットのカウント
		private int InPatyUnitCount() {
			int i = 0;
			PartyVO partyVO = GetSelectPartyVO ();
			foreach (var unit_info in partyVO.unit_info) {
				// Counts the entries that carry a unit_id, whether or not a matching UnitVO
				// exists.
				if (unit_info.ContainsKey ("unit_id")) {
					i++;
				}
			}

			return i;
		}

		// 現在、表示しているページの番号（インデックス）を取得
		private int GetStartIndex() {
			// Returns the index field of the first party flagged current, or 0 when none is
			// flagged or the list is empty.
			int index = 0;
			foreach(var party in partyVOList) {
				if (party.current) {
					index = party.index;
					break;
				}
			}
			return index;
		}

		// 現在、表示しているページが保持しているPartyVOを返す
		private PartyVO GetSelectPartyVO() {
			// Matches by the party's index field and returns null when no party has the selected
			// page index.
			PartyVO partyVO = null;
			foreach(var party in partyVOList) {
				if (party.index ==  _currentItemIndex) {
					partyVO = party;
					break;
				}
			}
			return partyVO;
		}

		//サポートユニット用のアイコン関連の処理
		private void InitializeSupportUnitFaceIcon() {
			// The support unit comes from the first party's support_unit_id; when no unit matches,
			// the icon is neither initialized nor given a click handler here.
			var unitVO = App.core.unitVOs.Find(unit => unit.id == partyVOList[0].support_unit_id);
			if (unitVO != null) {
				_unitFaceIcon.Initialize(unitVO, (Texture2D)assetBundleNameToAssetMap[unitVO.face_icon_image_path]);
				_unitFaceIcon.InitializeBlink();
				List<PartyVO> nowPartyVOList = partyVOList;
				// The party list is captured at setup, but _currentItemIndex is read when the icon
				// is clicked, so the current page is passed to the support select scene.
				_unitFaceIcon.onClick = delegate {
					SceneLoader.Instance.LoadSceneAsync("SupportUnitSelect",
					(controller) => {
						var supportUnitSelectSceneController = controller as SupportUnitSelectSceneController;
						supportUnitSelectSceneController.BuildLoadAsseBundleNameList();
					},
					(controller) => {
						var supportUnitSelectSceneController = controller as SupportUnitSelectSceneController;
						supportUnitSelectSceneController.Initialize(nowPartyVOList, _currentItemIndex);
					});
				};
			}
		}

		// カードを表示するためのコース表示を作る
		private void BuildContents() {

			GameObject baseGameObject = _partyCarouselRect.content.gameObject;

			GameObject[] innerScrollViews = new GameObject[MAX_PARTY_NUM];
			GameObject uiIndicator = null;

			// Carrier values 0, 1 and 2 enable one, two or three pages with the matching indicator
			// prefab; any other value leaves every page entry null and creates no indicator.
			switch(App.core.playerVO.carrier) {
			case 0:

				// Party1
				innerScrollViews[0] = _innerScrollView1GO;	// anchor変更後のinnerScrollView
				_innerScrollView1GO.SetActive(true);

				// Party2
				innerScrollViews[1] = null;
				_innerScrollView2GO.SetActive(false);

				// Party3
				innerScrollViews[2] = null;
				_innerScrollView3GO.SetActive(false);

				uiIndicator = GameObject.Instantiate(_uiIndicator1Prefab);
				break;
			case 1:
				// 【 課金パターン1 】

				// Party1
				innerScrollViews[0] = _innerScrollView1GO;	// anchor変更後のinnerScrollView
				_innerScrollView1GO.SetActive(true);

				// Party2
				innerScrollViews[1] = _innerScrollView2GO;	// anchor変更後のinnerScrollView
				_innerScrollView2GO.SetActive(true);

				// Party3
				innerScrollViews[2] = null;
				_innerScrollView3GO.SetActive(false);

				uiIndicator = GameObject.Instantiate(_uiIndicator2Prefab);
				break;
			case 2:
				// 【 課金パターン2 】

				// Party1
				innerScrollViews[0] = _innerScrollView1GO;	// anchor変更後のinnerScrollView
				_innerScrollView1GO.SetActive(true);

				// Party2
				innerScrollViews[1] = _innerScrollView2GO;	// anchor変更後のinnerScrollView
				_innerScrollView2GO.SetActive(true);

				// Party3
				innerScrollViews[2] = _innerScrollView3GO;	// anchor変更後のinnerScrollView
				_innerScrollView3GO.SetActive(true);

				uiIndicator = GameObject.Instantiate(_uiIndicator3Prefab);
				break;
			}


			for (int i = 0; i < MAX_PARTY_NUM; i++) {
				// 空ならスキップ
				if (innerScrollViews [i] == null) {
					continue;
				}
				// The active page views are moved under the carousel content; passing false keeps
				// their local layout instead of their world position.
				innerScrollViews [i].transform.SetParent (baseGameObject.transform, false);
				// The entry is replaced by its descendant named after the page, for example i = 1
				// finds "Party2"; the unit slots are searched under that object.
				innerScrollViews [i] = innerScrollViews [i].FindDeep ("Party" + (i+1), true);
			}

			//パーティ関連のGameObject配列を作っているだけ。
			//Hazard:並び順が変わる場合は次の処理も注意が必要
			for (int iPattern = 0; iPattern < MAX_PARTY_NUM; iPattern++) {
				// Every page gets a row, even an inactive one, so _unitGOs always holds three rows
				// and party indexes stay valid.
				GameObject[] iUnitGOs = new GameObject[MAX_MY_UNIT_NUM];
				if (innerScrollViews [iPattern] == null) {
					iUnitGOs [0] = null;
					iUnitGOs [1] = null;
					iUnitGOs [2] = null;
					iUnitGOs [3] = null;
				} else if( iPattern == 0 ){
					// 【 formation data setting: party 1st 】

					iUnitGOs [0] = innerScrollViews [iPattern].transform.FindDeep ("Unit2", true);
					iUnitGOs [1] = innerScrollViews [iPattern].transform.FindDeep ("Unit3", true);
					iUnitGOs [2] = innerScrollViews [iPattern].transform.FindDeep ("Unit1", true);
					iUnitGOs [3] = innerScrollViews [iPattern].transform.FindDeep ("Unit4", true);
				} else {
					// 【 formation data setting: party 2nd 3rd 】

					iUnitGOs [0] = innerScrollViews [iPattern].transform.FindDeep ("Unit1", true);
					iUnitGOs [1] = innerScrollViews [iPattern].transform.FindDeep ("Unit2", true);
					iUnitGOs [2] = innerScrollViews [iPattern].transform.FindDeep ("Unit3", true);
					iUnitGOs [3] = innerScrollViews [iPattern].transform.FindDeep ("Unit4", true);
				}
				_unitGOs.Add (iUnitGOs);
			}

			//各パーティ、スロット要素にイベントを付けていく
			for (int partyIndex = 0; partyIndex < MAX_PARTY_NUM; partyIndex++) {
				for (int unitIndex = 0; unitIndex < MAX_MY_UNIT_NUM; unitIndex++) {
					if (_unitGOs [partyIndex] [unitIndex] == null) {
						continue;
					}
					GameObject go = _unitGOs [partyIndex] [unitIndex].FindDeep ("PartyUnit", true);

					// A for loop shares one variable across iterations, so the lambdas need these
					// copies; without them, every handler would see the values after the loops
					// end, 3 and 4.
					int partyIndex_cache = partyIndex;
					int unitIndex_cache = unitIndex;

					{
						//切り替えボタンにイベント付加
						Button button = go.GetComponent<Button>();
						// The same page objects are reused on each enter, so old listeners are
						// removed to keep handlers from stacking up on repeated visits.
						button.onClick.RemoveAllListeners();
						button.onClick.AddListener (
							() => {
								OnClickPartyUnit( partyIndex_cache, unitIndex_cache);
							}
						);
					}

					//長押しで詳細
					{
						// Assignment replaces any earlier long-tap handler, so no removal is
						// needed.
						go.GetComponent<LongTap>().onLongTap = () => {
							OnLongTapPartyUnit( partyIndex_cache, unitIndex_cache);
						};
					}
					{
						//装備ボタンにイベント付加
						Button button = _unitGOs [partyIndex] [unitIndex].FindDeep ("EquipButton", true).GetComponent<Button>();
						button.onClick.RemoveAllListeners();
						button.onClick.AddListener (
							() => {
								OnClickEquipButton(partyIndex_cache, unitIndex_cache);
							}
						);
					}

					{
						//アクティブスキルボタンにイベント付加
						Button button = _unitGOs [partyIndex] [unitIndex].FindDeep ("SkillButton", true).GetComponent<Button>();
						button.onClick.RemoveAllListeners();
						button.GetComponent<Button>().onClick.AddListener (
							() => {
								OnClickActiveAbilityButton(partyIndex_cache, unitIndex_cache);
							}
						);
					}

					{
						//パッシブスキルボタンにイベント付加
						Button button = _unitGOs [partyIndex] [unitIndex].FindDeep ("AbilityButton", true).GetComponent<Button>();
						button.onClick.RemoveAllListeners();
						button.onClick.AddListener (
							() => {
								OnClickPassiveAbilityButton(partyIndex_cache, unitIndex_cache);
							}
						);
					}

					{
						//キャラチップにイベント付加
						Button button = _unitGOs [partyIndex] [unitIndex].FindDeep ("CharChip", true).GetComponent<Button>();
						button.onClick.RemoveAllListeners();
						button.onClick.AddListener (
							() => {
								OnClickCharChip(partyIndex_cache, unitIndex_cache);
							}
						);
					}

					//アバターチェンジボタンにイベント付加
					{
						Button button = _unitGOs [partyIndex] [unitIndex].FindDeep ("AvatarButton", true).GetComponent<Button>();
						button.onClick.RemoveAllListeners();
						button.onClick.AddListener (
							() => {
								OnClickAvatarButton(partyIndex_cache, unitIndex_cache);
							}
						);
					}
				}
			}

			if (uiIndicator != null) {
				uiIndicator.transform.SetParent (_partyCarouselRect.transform, false);
				// The fixed name lets RemoveContents find and destroy this indicator on the next
				// enter.
				uiIndicator.name = "UIIndicator";
				_uiIndicator = uiIndicator.GetComponent<UIIndicator> ();
				_partyCarouselRect.ChangeUIIndicator( _uiIndicator );
			}

		}

		private void RemoveContents() {
			// Destroys the indicator created on the previous enter and empties both grids, so
			// BuildContents and SetParty refill them starting at index 0.
			GameObject uiIndicator = _partyCarouselRect.FindDeep ("UIIndicator");	//子階層に使ったら消したり、非表示にしてください
			if (uiIndicator != null) {
				GameObject.Destroy (uiIndicator);
			}

			_unitGOs.Clear();
			_inPartyUnitIds.Clear();
		}
	}
}
