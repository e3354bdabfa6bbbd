/*
 * Lets the player review up to three parties, together with a chosen rental unit, before entering
 * an area or skipping it with a ticket. Initialize stores the parties, rental and area. Each
 * onBeforeEnter rebuilds the carousel (RemoveContents, then BuildContents, then SetParty) and sets
 * the state of the skip button. Entering runs Polling, then setFieldParty, then EnterArea, and
 * ReloadFieldCallback then writes the parties into App.core and loads the field scene. Skipping
 * runs setFieldParty, SetSkipPartyInfo, the chip walk animation and SkipArea, then a 5 s delay,
 * the result effect and the result scene. _enableTapFlag and the two buttons' interactable flags
 * block input while a request is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Battle.Solo;
using Jalriren.Core;
using Jalriren.Effect;
using Jalriren.Sound;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.ExpeditionMenu.Solo;

namespace Jalriren.SceneController
{
    public class SelectPartySceneController : SceneControllerBase
	{
		/// <summary>
		/// Slots per party: slots 0 to 3 hold the player's own units, and slot RENTAL_UNIT_INDEX
		/// (4) is used only by party 0 for the rental unit.
		/// </summary>
		public const int MAX_PARTY_MEMBER = 5;
		/// <summary>
		/// The most parties shown; App.core.playerVO.carrier decides how many of them are opened.
		/// </summary>
		public const int MAX_PARTY = 3;
		public const int RENTAL_UNIT_INDEX = 4;

		private PlayerRentalVO _playerRentalVO;
		List<PartyVO> _partyVOList = new List<PartyVO>();

		private AreaVO _areaVO;

		private CarouselRect _partyCarouselRect;

		/// <summary>
		/// One GameObject[MAX_PARTY_MEMBER] per party, in party index order, so SetParty can index
		/// it by party.index; an unopened party gets an all-null array. BuildContents appends to
		/// it, so RemoveContents must clear it first.
		/// </summary>
		private List<GameObject[]> _parties = new List<GameObject[]>();

		/// <summary>
		/// Carousel page saved when a unit is tapped, restored on the next enter and then reset to
		/// 0, so coming back from UnitDetail shows the same party.
		/// </summary>
		private int _currentItemIndex;

		/// <summary>
		/// Blocks OnTapUnitStripe while an enter or skip request is in flight.
		/// </summary>
		private bool _enableTapFlag;

		[SerializeField]
		private AreaListButton areaInfo;

		[SerializeField]
		private Text unitNum;

		[SerializeField]
		private GameObject friendTag;

		[SerializeField]
		private GameObject helperTag;

		[SerializeField]
		private List<Texture2D> aiTypeTextures;

		[SerializeField]
		private GameObject _innerScrollView1GO;

		[SerializeField]
		private GameObject _innerScrollView2GO;

		[SerializeField]
		private GameObject _innerScrollView3GO;

		[SerializeField]
		private GameObject _uiIndicator1Prefab;

		[SerializeField]
		private GameObject _uiIndicator2Prefab;

		[SerializeField]
		private GameObject _uiIndicator3Prefab;
		
		[SerializeField]
		private GameObject _enterAreaButtonGO;

		[SerializeField]
		private GameObject _skipAreaButtonGO;

		[SerializeField]
		private Text _skipTicketNumText;

		[SerializeField]
		private GameObject _skippingGO;

		[SerializeField]
		private GameObject _blackImageGO;

		[SerializeField]
		private SEContainer _skippingSE;

		[SerializeField]
		private GameObject _soloBattleAchieveEffectPrefab;

		[SerializeField]
		private GameObject _soloBattleGreatAchieveEffectPrefab;

		/// <summary>
		/// Units returned by setFieldParty; ReloadFieldCallback passes them to
		/// SoloBattleFieldScene.Load.
		/// </summary>
		private List<UnitVO>
			_fieldPartyUnitVOList = new List<UnitVO>();

		/// <summary>
		/// Chip objects set up by SetCharChips for the skip animation; Dispose resets and clears
		/// them so a later skip starts from an empty list.
		/// </summary>
		private List<GameObject> _unitCharChips = new List<GameObject>();

		public override string sceneName {
			get { return "SelectParty"; }
		}

		public override string bgmName {
			get { return "worldmap"; }
		}

		public override string explainText {
			get {
				return String.Empty;

			}
		}

        private List<PartyVO> partyVOList
        {
            get
            {
                return _partyVOList;
            }
            set
            {
                _partyVOList = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Requires a descendant named "CarouselScrollView" with a CarouselRect; every party
            // view and the indicator are attached to it.
            _partyCarouselRect = this.transform.FindDeep("CarouselScrollView").GetComponent<CarouselRect>();

            this.onBeforeEnter += () =>
            {
                // Clearing first keeps _parties from growing on each re-entry, since BuildContents
                // only appends.
                RemoveContents();
                BuildContents();

                // ヘルパー/フレンドのタグ設定
                if(_playerRentalVO.is_friend)
                {
                    friendTag.SetActive(true);
                    helperTag.SetActive(false);
                }
                else
                {
                    friendTag.SetActive(false);
                    helperTag.SetActive(true);
                }

                // Must follow BuildContents because SetParty indexes into the freshly built
                // _parties.
                SetParty(partyVOList);

                // Three states: hidden when the area disallows skipping; shown and enabled only
                // when the area was achieved at least once, its required points are reached and at
                // least one ticket is held; otherwise shown but disabled. OnClickSkipAreaButton
                // checks the same conditions again.
                if (_areaVO.skip_enable == false)
                {
                    _skipAreaButtonGO.SetActive(false);
                }
                else if(_areaVO.achieved_times > 0 && _areaVO.reach_required_point_flg && App.core.playerVO.skip_ticket_num > 0)
                {
                    _skipAreaButtonGO.SetActive(true);
                    _skipAreaButtonGO.GetComponent<Button>().interactable = true;
                }
                else
                {
                    _skipAreaButtonGO.SetActive(true);
                    _skipAreaButtonGO.GetComponent<Button>().interactable = false;
                }

                _partyCarouselRect.SetForceIndexPosition(_currentItemIndex);
                _currentItemIndex = 0;
                _enableTapFlag = true;
            };

            this.onBeforeQuit += () =>
            {
                _enterAreaButtonGO.GetComponent<Button>().interactable = true;
                _skipAreaButtonGO.GetComponent<Button>().interactable = true;
                _enableTapFlag = true;
            };



            this.onReturnButtonClickDefault = () =>
            {
                // Returning fetches the rental list, then loads PlayerRentalList, first passing
                // the list for asset preparation and then initializing it with the same area.
                App.proxy.playerRentalProxy.List(
                    (List<PlayerRentalVO> playerRentalVOList) =>
                    {
                    SceneLoader.Instance.LoadSceneAsync("PlayerRentalList",
                        (SceneControllerBase controller) =>
                        {
                            PlayerRentalListSceneController sceneController = controller as PlayerRentalListSceneController;
                            sceneController.BuildLoadAssetBundleNameList(playerRentalVOList);
                        },
                        (SceneControllerBase controller) =>
                        {
                            PlayerRentalListSceneController sceneController = controller as PlayerRentalListSceneController;
                            sceneController.Initialize(playerRentalVOList, _areaVO);
                        },
                        true);
                    },
                    null);

                // These are re-enabled right after the request is issued, not when it completes.
                _enterAreaButtonGO.GetComponent<Button>().interactable = true;
                _skipAreaButtonGO.GetComponent<Button>().interactable = true;
                _enableTapFlag = true;
            };
        }

        /// <summary>
        /// Must be called before the scene enters, because onBeforeEnter reads partyVOList,
        /// _playerRentalVO and _areaVO.
        /// </summary>
        public void Initialize(List<PartyVO> updatePartyVOList, PlayerRentalVO rentalVO, AreaVO areaVO)
		{
			partyVOList = updatePartyVOList;
			_playerRentalVO = rentalVO;
			_areaVO = areaVO;

			_skippingGO.SetActive(false);
			_blackImageGO.SetActive(false);
			// Parks the skipping panel at screen-height y until SkippingAnimation shows it.
			_skippingGO.transform.position = new Vector3(0, UniWebViewHelper.screenHeight);

			areaInfo.Init(areaVO);
			_skipTicketNumText.text = App.core.playerVO.skip_ticket_num + " / 1";

			// A unit_num of 5 shows no limit; otherwise the text shows unit_num - 1, e.g. 3 gives
			// 2, matching SetParty, which lights only that many player slots while the rental slot
			// is always lit.
			if (_areaVO.unit_num == MAX_PARTY_MEMBER)
			{
				unitNum.text = string.Empty;
			}
			else
			{
				unitNum.text = "パーティ人数は" + (_areaVO.unit_num - 1) + "人までです。";
			}

		}

		/// <summary>
		/// Stops the walk animation and returns each chip to its start position before the list is
		/// cleared.
		/// </summary>
		public override void Dispose()
		{
			_skippingGO.GetComponent<Animator>().SetBool("Moving", false);
			foreach (GameObject charChip in _unitCharChips)
			{
				charChip.GetComponent<SkippingCharChip>().ResetPosition();
			}

			_unitCharChips.Clear();

			base.Dispose();
		}

		/// <summary>
		/// Collects the face and chip asset paths of every unit flagged in_party plus the rental
		/// unit; these are the paths SetUnitData (via FindAsset) and SetCharChips look up later.
		/// </summary>
		public void BuildLoadAsseBundleNameList(PlayerRentalVO a_playerRentalVO)
		{
			this.loadAssetBundleNameList.Clear();
			foreach (var unitVO in Core.App.core.unitVOs)
			{
				if(!unitVO.in_party)
				{
					continue;
				}

				this.loadAssetBundleNameList.Add(unitVO.face_paper_image_path);
				this.loadAssetBundleNameList.Add(unitVO.chip_path);
			}

			this.loadAssetBundleNameList.Add(a_playerRentalVO.unit_vo.face_paper_image_path);
			this.loadAssetBundleNameList.Add(a_playerRentalVO.unit_vo.chip_path);
		}

		/// <summary>
		/// エリアスキップ用のチップ設定
		/// </summary>
		private void SetCharChips()
		{
			// Units with in_mikoshi set get no chip; the rest fill UnitCharChip1, UnitCharChip2
			// and so on in order, which is why i starts at 1.
			var unitVOs = App.core.fieldPartyUnitVOs.Where(vo => vo.in_mikoshi == false);

			int i = 1;

			foreach (var unitVO in unitVOs)
			{
				GameObject go = _skippingGO.FindDeep("UnitCharChip" + i);
				var obj = assetBundleNameToAssetMap[unitVO.chip_path];
				GameObject chipGo = (GameObject)obj;
				go.GetComponent<SkippingCharChip>().Initialize(chipGo, unitVO);
				_unitCharChips.Add(go);
				++i;
			}
		}

		public void OnClickEnterAreaButton()
		{
			// Input is locked first; on success EnterArea calls ReloadFieldCallback, and on
			// failure a dialog sends the player back to the title scene.
			this._enableTapFlag = false;

			this._enterAreaButtonGO.GetComponent<Button>().interactable = false;
			this._skipAreaButtonGO.GetComponent<Button>().interactable = false;

			App.proxy.playerProxy.Polling(() =>
			{
				App.proxy.playerRentalProxy.setFieldParty(0, _playerRentalVO, _areaVO.code, (fieldPartyVOs) =>
				{
					// Kept so ReloadFieldCallback can hand these units to the field scene.
					_fieldPartyUnitVOList = fieldPartyVOs;

					App.proxy.soloBattleProxy.EnterArea(this._areaVO, this.ReloadFieldCallback, (WWW www) =>
					{

						WindowManager.OpenWithModal(ConfirmWindow.Build(
							"エラー",
							"遠征開始に失敗しました。\nタイトル画面に戻ります。",
							() =>
							{
							TapStartSceneController.Load();
							this._enterAreaButtonGO.GetComponent<Button>().interactable = true;
							this._skipAreaButtonGO.GetComponent<Button>().interactable = true;
							},
							"閉じる"), true);
					});
				}, null);

			}, true);
		}

		public void OnClickSkipAreaButton()
		{
			// Same conditions as the skip button's enabled state; any one of them failing shows
			// only an error dialog.
			if (_areaVO.achieved_times == 0 || !_areaVO.reach_required_point_flg || App.core.playerVO.skip_ticket_num == 0)
			{
				WindowManager.OpenWithModal(ConfirmWindow.Build(
					"エラー",
					"遠征スキップ可能な条件を満たしていません。",
					null,
					"閉じる"), true);
			}
			else
			{
				// Both buttons stay disabled while the confirm dialog is open; "No" re-enables
				// them, while "Yes" starts the skip and leaves them disabled.
				this._skipAreaButtonGO.GetComponent<Button>().interactable = false;
				this._enterAreaButtonGO.GetComponent<Button>().interactable = false;

				YesNoWindow confirmWindow = YesNoWindow.Build(
					"確認",
					"通行手形を1つ消費して、遠征地をスキップします。\nよろしいですか？",
					() =>
						{
							StartSkip();
						},
					() =>
						{
							this._skipAreaButtonGO.GetComponent<Button>().interactable = true;
							this._enterAreaButtonGO.GetComponent<Button>().interactable = true;
						},
					"はい",
					"いいえ",
					true);

				WindowManager.OpenWithModal(confirmWindow, true);
			}
		}

		/// <summary>
		/// Sets up the party first, then starts the animation and the SkipArea request together, so
		/// the animation plays while the request is pending.
		/// </summary>
		private void StartSkip()
		{
			this._enableTapFlag = false;

			App.proxy.playerProxy.Polling(() =>
			{
                App.proxy.playerRentalProxy.setFieldParty(0, _playerRentalVO, _areaVO.code, (fieldPartyVOs) =>
				{
                    SetSkipPartyInfo(fieldPartyVOs);

                    SkippingAnimation();
					App.proxy.soloBattleProxy.SkipArea(
						_areaVO,
						_playerRentalVO,
						(resultVO) =>
						{
							// Waits 5 s after the result arrives to leave time for the walk (1.5 s
							// lead-in plus 0.5 s per chip), then reloads the player, plays the
							// result effect and only then changes scene.
							StartCoroutine(DelayMethod(5, () =>
							{
							App.proxy.playerProxy.LoadSelf(() =>
								{
								SkipResult(resultVO.is_great_success, () =>
									{

										// A carrier of 0 loads ExpeditionResultExp with -1; any
										// other value loads the carrier result scene.
										if (App.core.playerVO.carrier == 0)
										{
											SceneLoader.Instance.LoadSceneAsync(
													"ExpeditionResultExp",
													(scene) =>
													{
														(scene as ExpeditionResultExpSceneController).BuildLoadAsseBundleNameList(resultVO);
													},
													(scene) =>
													{
														(scene as ExpeditionResultExpSceneController).Initialize(resultVO, -1);
													},
													true);
										}
										else
										{
											SceneLoader.Instance.LoadSceneAsync(
													"ExpeditionResultExpCarrier",
													(scene) =>
													{
														(scene as ExpeditionResultExpCarrierSceneController).BuildLoadAsseBundleNameList(resultVO);
													},
													(scene) =>
													{
														(scene as ExpeditionResultExpCarrierSceneController).Initialize(resultVO);
													},
													true);
										}
									});
								});
							}));
						});
				}, null);
			}, true);
		}

		/// <summary>
		/// スキップ用にパーティ情報を設定する
		/// レンタルユニットを先頭パーティへ登録する
		/// </summary>
        private void SetSkipPartyInfo(List<UnitVO> fieldPartyVOs)
        {
            // Applies the same party setup as ReloadFieldCallback, used on the skip path instead
            // of the field scene.
            _fieldPartyUnitVOList = fieldPartyVOs;

            // Assigns the same list reference, so the AddUnitId below also changes the entries in
            // partyVOList.
            App.core.currentPartyVO = _partyVOList;

            PartyVO partyVO = App.core.currentPartyVO
                .FirstOrDefault(vo => vo.index == 0);

            if (partyVO != null)
            {
                // The rental unit id goes into slot 4 of the party whose index is 0; if no such
                // party exists, the rental is not registered.
                partyVO.AddUnitId(RENTAL_UNIT_INDEX, _playerRentalVO.unit_vo.id);
            }

            // Rebuilt after the rental is added, from a new PartyVO constructed from each current
            // party.
            App.core.originPartyVO = new List<PartyVO>();

            foreach (var party in App.core.currentPartyVO)
            {
                App.core.originPartyVO.Add(new PartyVO(party));
            }

        }

		/// <summary>
		/// エリアスキップ時のキャラチップアニメーション
		/// </summary>
		private void SkippingAnimation()
		{
			// Chips are prepared before the panel is shown and the Animator "Moving" flag is set.
			SetCharChips();
			_skippingGO.SetActive(true);
			_skippingGO.GetComponent<Animator>().SetBool("Moving", true);
			SceneLoader.Instance.DisableMainOverlay();
			// After a 1.5 s lead-in, the sound plays and the chips begin walking one after
			// another.
			StartCoroutine(DelayMethod(1.5f, () =>
				{
					_skippingSE.PlaySE();
					StartCoroutine(CharChipAnimation());
				}));
		}

		private IEnumerator CharChipAnimation()
		{
			// Starts each chip 0.5 s after the previous one; with 4 chips the last one starts 1.5
			// s after the first, 3.0 s after the panel appears.
			foreach (GameObject charChip in _unitCharChips)
			{
				Vector3 startPosition = charChip.transform.localPosition;
				charChip.GetComponent<SkippingCharChip>().AnimationStart("walk_f", startPosition);
				//アニメーションディレイ
				yield return new WaitForSeconds(0.5f);
			}
		}

		/// <summary>
		/// Runs as a coroutine on this component, so the action does not run if the object is
		/// deactivated or destroyed first.
		/// </summary>
		private IEnumerator DelayMethod(float waitTime, Action action)
		{
			yield return new WaitForSeconds(waitTime);
			action();
		}

		/// <summary>
		/// スキップ完了
		/// </summary>
		/// <param name="isGreatSuccess"></param>
		/// <param name="callback"></param>
		private void SkipResult(bool isGreatSuccess, Action callback)
		{
			// Hides the walking panel behind the black image and picks the great-success or normal
			// effect; callback runs only when the effect completes.
			SoundManager.Instance.PlayBGM("result_win");

			_skippingGO.SetActive(false);
			_blackImageGO.SetActive(true);

			GameObject effectGO;
			if (isGreatSuccess)
			{
				effectGO = _soloBattleGreatAchieveEffectPrefab;
			}
			else
			{
				effectGO = _soloBattleAchieveEffectPrefab;
			}

			EffectManager.PlayEffect(effectGO, () =>
                    {
                        callback();
					}, true);
		}

		/// <summary>
		/// Success path of EnterArea: stores the area, field and reward in App.core, then sets up
		/// parties the same way as SetSkipPartyInfo.
		/// </summary>
		private void ReloadFieldCallback(AreaVO a_areaVO, SoloBattleFieldVO a_fieldVO, SoloBattleRewardVO a_rewardVO)
		{
			App.core.currentAreaVO = a_areaVO;
			App.core.currentSoloBattleFieldVO = a_fieldVO;
			App.core.currentSoloBattleRewardVO = a_rewardVO;

			App.core.currentPartyVO = _partyVOList;

			PartyVO partyVO = App.core.currentPartyVO
				.FirstOrDefault(vo => vo.index == 0);

			if (partyVO != null)
			{
				partyVO.AddUnitId(RENTAL_UNIT_INDEX, _playerRentalVO.unit_vo.id);
			}

			App.core.originPartyVO = new List<PartyVO>();

			foreach (var party in App.core.currentPartyVO)
			{
				App.core.originPartyVO.Add(new PartyVO(party));
			}

			// Cached scenes are cleared before loading the field scene.
			App.sceneLoader.ClearCachedScenes();

            //レンタルユニットのヘルパー/フレンド判定を保持
            SaveData.Instance.rentalUnitIsFriend = _playerRentalVO.is_friend;
            SaveData.Instance.Save();

			SoloBattleFieldScene
                .Load(
                _fieldPartyUnitVOList,
                false
            );
			
			this._enterAreaButtonGO.GetComponent<Button>().interactable = true;
			this._skipAreaButtonGO.GetComponent<Button>().interactable = true;
		}

		private void SetParty(List<PartyVO> partyVOList)
		{
			// Sorts the caller's list in place by ascending index.
			partyVOList.Sort((a, b) => a.index - b.index);

			// Player slots below this number are lit and the rest are dimmed, e.g. unit_num 3
			// gives 2, so slots 0 and 1 are white and 2 and 3 are gray.
			int uableUnitNum = _areaVO.unit_num - 1;

            foreach (var party in partyVOList)
            {
                // Parties with an index of 3 or more have no view and are skipped.
                if(party.index > MAX_PARTY - 1)
                {
                    continue;
                }

                GameObject[] partyUnitGOs = _parties[party.index];

				for (int jj = 0; jj < MAX_PARTY_MEMBER - 1; jj++)
				{
					// Null for every slot of an unopened party, so such parties draw nothing.
					if (partyUnitGOs[jj] == null)
					{
						continue;
					}

					UnitVO unitVO = null;
                    // A slot with no matching unit_info entry, or no "unit_id", is drawn with a
                    // null unit, which clears the stripe.
                    var unitInfo = FindUnitInfo(party.unit_info, jj);

					if (unitInfo != null && unitInfo.ContainsKey("unit_id"))
					{
						int unitId = unitInfo["unit_id"];
						unitVO = App.core.unitVOs.Find(x => unitId == x.id);
					}

					SetUnitData(partyUnitGOs[jj], unitVO, jj < uableUnitNum, party.index);
				}

                // Only party 0 shows the rental unit, and it is always lit.
                if (party.index == 0)
                {
                    SetUnitData(partyUnitGOs[RENTAL_UNIT_INDEX], _playerRentalVO.unit_vo, true, party.index);
                }


            }
		}

        /// <summary>
        /// fetch unit info by position
        /// </summary>
        /// <param name="unitInfoList"></param>
        /// <param name="unitIndex"></param>
        /// <returns></returns>
        private Dictionary<string, int> FindUnitInfo(List<Dictionary<string, int>> unitInfoList, int unitIndex)
        {
            // Returns the first entry whose "unit_index" equals the slot, or null; every entry
            // must contain "unit_index", or the dictionary indexer throws.
            foreach (var item in unitInfoList)
            {
                if (item["unit_index"] == unitIndex)
                {
                    return item;
                }
            }

            return null;
        }

        private void SetUnitData(GameObject go, UnitVO unitVO, bool unitEnable, int partyIndex)
		{
			// Stays null for an empty slot.
			Texture2D texture = null;
			if (unitVO != null)
			{
				texture = FindAsset<Texture2D>(unitVO.face_paper_image_path);
			}

			var unitInfo = go.FindDeep("PartyUnit").GetComponent<Jalriren.UI.PartyUnitInfo>();
			unitInfo.SetData(unitVO, texture, aiTypeTextures);

			if (unitEnable)
			{
				unitInfo.SetPaperColor(Color.white);
			}
			else
			{
				// Dims a slot that lies beyond the area's unit limit to a quarter brightness.
				unitInfo.SetPaperColor(new Color(0.25f, 0.25f, 0.25f, 1));
			}

            // UnitParam is optional in the stripe prefab; both lookups are null-checked.
            GameObject paramGo = go.FindDeep("UnitParam");
            if (paramGo != null)
            {
                var param = paramGo.GetComponent<UnitParam>();
                if (param != null)
                {
                    param.Init(unitVO);
                }

            }

			Button button = unitInfo.GetComponent<Button>();
			// Removing the old listeners stops handlers from piling up when the same stripe is
			// filled again; the lambda captures this slot's unit and party index.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => OnTapUnitStripe(unitVO, partyIndex));
		}

		protected override void OnQuitCompleteLocal()
		{
			// While leaving for UnitDetail (flag set by OnTapUnitStripe and cleared in
			// UnitDetail's init callback), Dispose is skipped.
			if (showUnitDetail)
			{
				return;
			}

			showUnitDetail = false;
			Dispose();
		}

		bool showUnitDetail = false;

		private void OnTapUnitStripe(UnitVO unitVO, int partyIndex)
		{
			// Taps on empty slots, or while input is locked, are ignored.
			if (unitVO == null)
			{
				return;
			}

			if (_enableTapFlag == false)
			{
				return;
			}

			_currentItemIndex = _partyCarouselRect.currentItemIndex;

			List<UnitVO> unitVOList = new List<UnitVO>();
            // Builds the tapped party's units in slot order for UnitDetail; the rental unit is
            // appended after them for every party, not only party 0.
            for (int j = 0; j < MAX_PARTY_MEMBER - 1; j++)
            {
                UnitVO tempUnitVO = null;

                var episode = partyVOList[partyIndex];

                var unitInfo = FindUnitInfo(episode.unit_info, j);

                if (unitInfo != null && unitInfo.ContainsKey("unit_id"))
                {
                    int unitId = unitInfo["unit_id"];
                    tempUnitVO = App.core.unitVOs.Find(x => unitId == x.id);
                    unitVOList.Add(tempUnitVO);
                }
            }

            unitVOList.Add(_playerRentalVO.unit_vo);

            showUnitDetail = true;

			App.proxy.unitProxy.LoadSelfPartyUnits(() =>
			{


				SceneLoader.Instance.LoadSceneAsync("UnitDetail",
					                                (SceneControllerBase controller1) =>
					{
						var sceneController = controller1 as UnitDetailSceneController;
						sceneController.BuildLoadAsseBundleNameList(unitVO);
					},
					                                (SceneControllerBase controller1) =>
					{

                                        showUnitDetail = false;

                                        var sceneController = controller1 as UnitDetailSceneController;
						sceneController.Initialize(
							unitVO,
							unitVOList,
							true);
						// Returning clears the asset list and reloads SelectParty, which runs
						// onBeforeEnter again and restores the saved carousel page.
						sceneController.onReturnButtonClick = () =>
						{
							loadAssetBundleNameList.Clear();

							SceneLoader.Instance.LoadSceneAsync("SelectParty");
						};
					},
					                                true);
			});
		}

		private void BuildContents()
		{
			GameObject parent = _partyCarouselRect.content.gameObject;

			GameObject[] innerScrollViewGOs = new GameObject[MAX_PARTY];
			GameObject uiIndicatorGO = null;


			// Carrier 0, 1 or 2 opens 1, 2 or 3 party views and instantiates the matching page
			// indicator.
			switch (App.core.playerVO.carrier)
			{
				case 0:
					innerScrollViewGOs[0] = _innerScrollView1GO;
					_innerScrollView1GO.SetActive(true);

					innerScrollViewGOs[1] = null;
					_innerScrollView2GO.SetActive(false);

					innerScrollViewGOs[2] = null;
					_innerScrollView3GO.SetActive(false);

					uiIndicatorGO = Instantiate(_uiIndicator1Prefab);
					break;
				case 1:
					innerScrollViewGOs[0] = _innerScrollView1GO;
					_innerScrollView1GO.SetActive(true);

					innerScrollViewGOs[1] = _innerScrollView2GO;
					_innerScrollView2GO.SetActive(true);

					innerScrollViewGOs[2] = null;
					_innerScrollView3GO.SetActive(false);

					uiIndicatorGO = Instantiate(_uiIndicator2Prefab);
					break;
				case 2:
					innerScrollViewGOs[0] = _innerScrollView1GO;
					_innerScrollView1GO.SetActive(true);

					innerScrollViewGOs[1] = _innerScrollView2GO;
					_innerScrollView2GO.SetActive(true);

					innerScrollViewGOs[2] = _innerScrollView3GO;
					_innerScrollView3GO.SetActive(true);

					uiIndicatorGO = Instantiate(_uiIndicator3Prefab);
					break;
			}
			// Replaces the serialized tag references with the tags found inside party 1's view.
			friendTag = innerScrollViewGOs[0].transform.FindDeep("FriendTag");
			helperTag = innerScrollViewGOs[0].transform.FindDeep("HelperTag");

			for (int i = 0; i < MAX_PARTY; i++)
			{
				// 開放されていないパーティは処理を飛ばす
				if (innerScrollViewGOs[i] != null)
				{
					// Moves each opened view under the carousel content, keeping local layout,
					// then replaces the array entry with its "PartyN" child so the unit lookups
					// below search inside it.
					innerScrollViewGOs[i].transform.SetParent(parent.transform, false);
					innerScrollViewGOs[i] = innerScrollViewGOs[i].FindDeep("Party" + (i + 1));
				}
			}

            //表示順を合わせる
			GameObject[] unitGOs = new GameObject[MAX_PARTY_MEMBER];

			// パーティ1
			unitGOs[0] = innerScrollViewGOs[0].transform.FindDeep("Unit3");
			// Party 1 maps slot 0 to Unit3, slot 1 to Unit4, slot 2 to Unit2, slot 3 to Unit5 and
			// the rental slot to Unit1.
			unitGOs[1] = innerScrollViewGOs[0].transform.FindDeep("Unit4");
			unitGOs[2] = innerScrollViewGOs[0].transform.FindDeep("Unit2");
			unitGOs[3] = innerScrollViewGOs[0].transform.FindDeep("Unit5");
			unitGOs[RENTAL_UNIT_INDEX] = innerScrollViewGOs[0].transform.FindDeep("Unit1");

			_parties.Add(unitGOs);

            // Parties 2 and 3 map Unit1 to Unit4 straight onto slots 0 to 3 and have no rental
            // slot; an unopened party still adds an all-null array so the _parties index stays
            // equal to party.index.
            for (int i = 1; i < MAX_PARTY; i++)
            {
                unitGOs = new GameObject[MAX_PARTY_MEMBER];

                // 開放されていないパーティは処理を飛ばす
                if (innerScrollViewGOs[i] != null)
                {
                    unitGOs[0] = innerScrollViewGOs[i].transform.FindDeep("Unit1");
                    unitGOs[1] = innerScrollViewGOs[i].transform.FindDeep("Unit2");
                    unitGOs[2] = innerScrollViewGOs[i].transform.FindDeep("Unit3");
                    unitGOs[3] = innerScrollViewGOs[i].transform.FindDeep("Unit4");
                    unitGOs[RENTAL_UNIT_INDEX] = null;
                }

                //開放されていなくてもnullで追加する
                _parties.Add(unitGOs);

            }


            // Named "UIIndicator" so that RemoveContents can find and destroy it on the next
            // rebuild.
            if (uiIndicatorGO != null)
			{
				uiIndicatorGO.transform.SetParent(_partyCarouselRect.transform, false);
				uiIndicatorGO.name = "UIIndicator";
				_partyCarouselRect.ChangeUIIndicator(uiIndicatorGO.GetComponent<UIIndicator>());
			}
		}

        private void RemoveContents()
        {
            // Destroys only the instantiated indicator; the scroll views stay under the carousel
            // and are reused by the next BuildContents.
            GameObject uiIndicatorGO = _partyCarouselRect.FindDeep("UIIndicator");
            if (uiIndicatorGO != null)
            {
                Destroy(uiIndicatorGO);
            }

            _parties.Clear();
        }

    }
}
