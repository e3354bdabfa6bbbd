/*
 * Shows the rooms other players have opened for one boss's co-op battle, and lets the player join
 * one of them or open a room of their own. The caller must call Initialize and SetUnitVOs, and
 * have the assets named by BuildLoadAsseBundleNameList loaded, before the scene enters, because
 * onBeforeEnter reads that data and looks the icons up in assetBundleNameToAssetMap. Joining goes
 * through matchingProxy.join and then loads the JoinRoom scene. Recruiting goes through
 * matchingProxy.create and then loads the RecruitRoom scene. A reload fetches the list again,
 * loads any face icons not yet in the map through a coroutine, and then rebuilds the scroll view.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Jalriren.Util;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;

using Scenes.School.Raidmatching;

namespace Jalriren.SceneController
{
	public class JoinRoomListSceneController : SceneControllerBase
	{
		#region serialize fields
		[SerializeField] private RawImage    _bossIconImage;
		[SerializeField] private Text        _bossNameText;
		[SerializeField] private Text        _recruitNumText;
		[SerializeField] private BalloonMove _balloonMove;
		[SerializeField] private Text        _balloonSerif;
		[SerializeField] private Text        _requireItemNameText;
		[SerializeField] private Text        _requireItemHaveNumText;
		[SerializeField] private Text        _requireItemNumText;
		[SerializeField] private Text        _lackItemText;
		[SerializeField] private ColorOutlinedTextButton _recruitButton;
		[SerializeField] private GameObject[] _myUnitInfoGOs;
		[SerializeField] private Texture2D[] _lampTextures;
		[SerializeField] private JoinRoomsScrollView _scrollView;
		[SerializeField] private GameObject          _noMatchDialogGO;
		[SerializeField] private GameObject          _useRaidItemConfirmWindowPrefab;
		[SerializeField] private PasswordArea        _passwordArea;
		[SerializeField] private Button              _customizeStampButton;
		[SerializeField] private GameObject          _customizeStampWindowPrefab;
		#endregion
		#region local fields
		/// <summary>
		/// Seconds since the room list was last fetched. It is reset on enter and on reload and
		/// grows each frame in Update. Each list item subtracts it from the room's left_sec so the
		/// countdown skips time already passed: with left_sec 300 and 12.7 s elapsed, the item
		/// starts at 288.
		/// </summary>
		private float _leftTimeFromAPICalled;
		#endregion
		#region instance fields
		public override string sceneName
		{
			get {
				return "JoinRoomList";
			}
		}

		public override DisplayType displayType
		{
			get {
				return DisplayType.Main;
			} 
		}

		private List<UnitVO> _myUnitVOs = new List<UnitVO>();
		private List<MatchingVO> _matchingVOs;
		private EnemyPopVO _enemyPopVO;
		private int _haveRequireItemNum;
		private int _haveRequireUpperItemNum;
		private string _bossName;
		private string _bossIconPath;
		#endregion
		#region public methods
		/// <summary>
		/// Only stores the values that onBeforeEnter and the item and recruit logic read later, so
		/// it must run before entering; onBeforeEnter dereferences _matchingVOs and _enemyPopVO
		/// directly.
		/// </summary>
		public void Initialize(List<MatchingVO> matchingVOs, EnemyPopVO enemyPopVO, string bossName, int haveRequireItemNum, int haveRequireUpperItemNum, string bossIconPath)
		{
			_matchingVOs            = matchingVOs;
			_enemyPopVO             = enemyPopVO;
			_haveRequireItemNum     = haveRequireItemNum;
			_haveRequireUpperItemNum = haveRequireUpperItemNum;
			_bossName               = bossName;
			_bossIconPath           = bossIconPath;
		}

		/// <summary>
		/// Only the first three units are displayed. BuildLoadAsseBundleNameList also falls back to
		/// this list when it is given no units.
		/// </summary>
		public void SetUnitVOs(List<UnitVO> unitVOs)
		{
			_myUnitVOs = unitVOs;
		}

		protected override void Update()
		{
			base.Update();

			_leftTimeFromAPICalled += Time.deltaTime;
		}
		#endregion

		#region callback
		protected override void Awake()
		{
			base.Awake();

			_balloonSerif.text = "他プレイヤーが募集している協力戦一覧です。\n必要なアイテムがあれば、自分で募集もできます。";

			this.onBeforeEnter += () => {
				_balloonMove.SetLocalScaleZero();

				// The timer is reset before UpdateScrollView so the freshly entered list items get
				// zero elapsed seconds.
				_leftTimeFromAPICalled = 0.0f;

				UpdateScrollView();

				this._bossNameText.text   = _bossName;
				// The lookup needs _bossIconPath to have been queued by
				// BuildLoadAsseBundleNameList and loaded into the map beforehand.
				this._bossIconImage.texture = (assetBundleNameToAssetMap[_bossIconPath] as Texture2D);
				this._recruitNumText.text = _matchingVOs.Count.ToString();
				SetNoMatchDialogActive(_matchingVOs.Count == 0);
				SetMyUnitInfo();
				SetRequireItemInfo();
			};
			this.onEnterComplete += () => {
				_balloonMove.StartAnimation();
			};

			this.onReturnButtonClickDefault = () => {
				JoinBossListSceneController.Load();
			};
		}

		/// <summary>
		/// When the enemy has a require_upper_item, that item and the upper-item count are shown,
		/// and the recruit button is always enabled without comparing counts. Otherwise
		/// require_item.num is compared with the count held: with num 3 and 2 held, the texts turn
		/// to the warning colour and the button is disabled.
		/// </summary>
		private void SetRequireItemInfo()
		{
			bool isHave        = _enemyPopVO.require_upper_item != null;
			ItemVO requireItem = isHave ? _enemyPopVO.require_upper_item : _enemyPopVO.require_item;
			int haveItemNum    = isHave ? _haveRequireUpperItemNum : _haveRequireItemNum;

			if (isHave) {
				_lackItemText.color    = _requireItemHaveNumText.color = _requireItemNameText.color = Jalriren.Util.Utils.ConvertHexToColor(0xaaffa6ff);
				_recruitButton.interactable = true;
				_lackItemText.text     = "使用するアイテムに上位のアイテムが使われます。";
			}
			else {
				if (requireItem.num > haveItemNum) {
					_lackItemText.color    = _requireItemHaveNumText.color = _requireItemNameText.color = Jalriren.Util.Utils.ConvertHexToColor(0xff4e4eff);
					_recruitButton.interactable = false;
					_lackItemText.text     = "募集に必要なアイテムが足りません。";
				}
				else {
					_lackItemText.color    = _requireItemHaveNumText.color = _requireItemNameText.color = Color.white;
					_recruitButton.interactable = true;
					_lackItemText.text     = string.Empty;
				}
			}

			_requireItemNameText.text    = requireItem.name;
			_requireItemHaveNumText.text = haveItemNum.ToString();
			_requireItemNumText.text     = "/" + requireItem.num;
		}

		private void SetMyUnitInfo()
		{
			_myUnitInfoGOs.ForEach(go => go.SetActive(false));

			// Stops at whichever is smaller, the unit count or three, so _myUnitInfoGOs needs at
			// least that many entries; the slots beyond it stay hidden from the loop above.
			for (int i=0; i<_myUnitVOs.Count && i<3; i++) {
				var go = _myUnitInfoGOs[i];
				go.SetActive(true);

				var unitVO = _myUnitVOs[i];

				// Each slot is expected to contain children with these exact names, found by
				// FindDeep, and the unit's face icon must already be in the asset map.
				go.FindDeep("IconImage").GetComponent<RawImage>().texture           = (assetBundleNameToAssetMap[unitVO.face_icon_image_path] as Texture2D);
				go.FindDeep("Frame").GetComponent<Image>().color                    = UIConstValues.COLOR_JOB[unitVO.job_kind];
				go.FindDeep("JobKindIcon").GetComponent<JobKindIcon>().SetJobKindIcon(unitVO);
				go.FindDeep("LevelValue").GetComponent<Text>().text                 = "Lv." + unitVO.job_level;
				go.FindDeep("BonusIcon").GetComponent<BonusIcon>().SetBonusIcon(unitVO);
			}
		}

		private void UpdateScrollView()
		{
			var vos = BuildJoinRoomsListItemVOs();
			_scrollView.Init(vos);
		}

		private List<JoinRoomsListItemVO> BuildJoinRoomsListItemVOs()
		{
			var vos = new List<JoinRoomsListItemVO>();
			foreach (var matchingVO in _matchingVOs) {
				vos.Add(BuildJoinRoomsListItemVO(matchingVO));
			}

			return vos;
		}

		private JoinRoomsListItemVO BuildJoinRoomsListItemVO(MatchingVO matchingVO)
		{
			var vo = new JoinRoomsListItemVO();
			vo.matchingVO                        = matchingVO;
			// The cast truncates, so 12.7 elapsed seconds become 12.
			vo.leftSecFromAPICalled              = (int) _leftTimeFromAPICalled;
			vo.lampTextures                      = this._lampTextures;
			vo.onClick                           = this.OnClickJoinRoomListItem;

			// Collects each distinct face icon once, even when several owner units share a path;
			// every path must already be present in assetBundleNameToAssetMap.
			var textureDic = new Dictionary<string, Texture2D>();
			matchingVO.ownerUnitLists.ForEach(unitVO => {
				if (!textureDic.Keys.Contains(unitVO.face_icon_image_path)) {
					textureDic[unitVO.face_icon_image_path] = assetBundleNameToAssetMap[unitVO.face_icon_image_path] as Texture2D;
				}
			});

			vo.unitIconTextureDic = textureDic;

			return vo;
		}

		/// <summary>
		/// On success, the held item counts are copied onto the returned room before the JoinRoom
		/// scene loads; its first callback queues bundle names and its second initializes the scene
		/// with the room and the player's units. The error callback maps reason codes 1 to 6 to
		/// messages, leaves the message empty for any other code, and reloads the list when the
		/// window closes. The last callback reloads with errored set, which then shows the
		/// owner-missing window.
		/// </summary>
		public void OnClickJoinRoomListItem(MatchingVO matchingVO)
		{
			App.proxy.matchingProxy.join(
				matchingVO, newMatchingVO => {
					newMatchingVO.have_require_item_num = _haveRequireItemNum;
					newMatchingVO.have_require_upper_item_num = _haveRequireUpperItemNum;

					SceneLoader.Instance.LoadSceneAsync("JoinRoom", c => {
						var sceneController = (c as JoinRoomSceneController);
						sceneController.BuildLoadAsseBundleNameList(newMatchingVO);
					}, c => {
						var sceneController = (c as JoinRoomSceneController);
						sceneController.Initialize(newMatchingVO, _myUnitVOs);
					},
						true
					);
				},
				errorReason => {
					string errorMessage = string.Empty;
					switch (errorReason) {
					case 1: errorMessage = "人数が満員に達しています";         break;
					case 2: errorMessage = "戦闘出発済の部屋です";             break;
					case 3: errorMessage = "解散済の部屋です";                 break;
					case 4: errorMessage = "主催者不在のため、この募集は取り消されました"; break;
					case 5: errorMessage = "この部屋に参加できません"; 		break;
					case 6: errorMessage = "合言葉が設定されています。"; 		break;
					}

					WindowManager.OpenWithModal(
						ConfirmWindow.Build("参加できません",
												errorMessage,
												() => ReloadMatchingVOs(),
												"閉じる"
						),
						true
					);
				},
				www => ReloadMatchingVOs(true)
			);
		}

		/// <summary>
		/// Queues the boss icon, the face icon of every owner unit in every room, and the player's
		/// unit icons; it uses the argument when it is given and _myUnitVOs otherwise. Repeated
		/// paths are added again without any check here.
		/// </summary>
		public void BuildLoadAsseBundleNameList(List<MatchingVO> matchingVOs, string bossIconPath, List<UnitVO> myUnitVOs = null)
		{
			loadAssetBundleNameList.Add(bossIconPath);

			matchingVOs.ForEach(matchingVO => {
				matchingVO.ownerUnitLists.ForEach(unitVO => {
					loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
				});
			});

			if (myUnitVOs != null) {
				myUnitVOs.ForEach(unitVO => {
					loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
				});
			}
			else {
				_myUnitVOs.ForEach(unitVO => {
					loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
				});
			}
		}

		#endregion

		#region EventHandlers
		/// <summary>
		/// Unity calls this with false when the app resumes, which triggers a fresh fetch of the
		/// list.
		/// </summary>
		protected override void OnApplicationPause(bool pauseStatus)
		{
			if (!pauseStatus) {
				ReloadMatchingVOs();
			}
		}

		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}
		#endregion

		#region Event Listeners
		/// <summary>
		/// Without an upper item, the room is created at once. With one, a confirmation window is
		/// shown first and it calls Recruit when confirmed.
		/// </summary>
		public void OnClickRecruitButton()
		{
			if (_enemyPopVO.require_upper_item == null) {
				Recruit();
			}
			else {
				var w = UnityEngine.Object.Instantiate(_useRaidItemConfirmWindowPrefab).GetComponent<UseRaidItemConfirmWindow>();
				w.Initialize(
					_enemyPopVO,
					_haveRequireItemNum,
					_haveRequireUpperItemNum,
					this.Recruit
				);
				WindowManager.OpenWithModal(w, true);
			}
		}

		private void Recruit()
		{
			// This is the current text of the password area, which is empty or null when no
			// password has been set.
			var password = _passwordArea.password;

			App.proxy.matchingProxy.create(
				_enemyPopVO, _haveRequireItemNum, _haveRequireUpperItemNum, password,
				matchingVO => {
					SceneLoader.Instance.LoadSceneAsync("RecruitRoom", c => { 
						var sceneController = (c as RecruitRoomSceneController);
						sceneController.BuildLoadAsseBundleNameList(matchingVO, _myUnitVOs);
					}, c => {
					var sceneController = (c as RecruitRoomSceneController);
					sceneController.Initialize(matchingVO, _myUnitVOs);
				}, 
					true);
				}
			);
		}

		public void OnClickUpdateButton()
		{
			ReloadMatchingVOs();
		}

		public void OnClickCustomizeStampButton()
		{
			App.proxy.inventoryProxy.LoadInventory(() => {
				var w = UnityEngine.Object.Instantiate(_customizeStampWindowPrefab).GetComponent<CustomizeStampWindow>();
				w.Initialize();
				WindowManager.OpenWithModal(w, true);
			});
		}

		/// <summary>
		/// The count text and timer update as soon as the list arrives, but the scroll view only
		/// rebuilds after the coroutine has loaded the missing icons. When errored is true, the
		/// owner-missing window opens after the new list is stored. No failure callback is passed.
		/// </summary>
		private void ReloadMatchingVOs(bool errored = false)
		{
			App.proxy.matchingProxy.LoadEnemyPopList(
				_enemyPopVO, 
				matchingVOs => {
					this._matchingVOs         = matchingVOs;
					this._leftTimeFromAPICalled = 0.0f;
					this._recruitNumText.text = matchingVOs.Count.ToString();

					StartCoroutine(LoadBundleAssetAndUpdateScrollView());

					if (errored) {
						OpenOwnerNotExistWindow();
					}

					SetNoMatchDialogActive(_matchingVOs.Count == 0);
				},
				null
			);
		}

		private void OpenOwnerNotExistWindow()
		{
			WindowManager.OpenWithModal(
				ConfirmWindow.Build("参加できません",
											"募集者不在のため、この募集は取り消されました",
											null,
											"閉じる"
				),
				true
			);
		}

		private void SetNoMatchDialogActive(bool active)
		{
			_noMatchDialogGO.SetActive(active);
		}

		/// <summary>
		/// Loads only the face icons that are not yet in the map, one after another, and rebuilds
		/// the scroll view after all of them are in.
		/// </summary>
		private System.Collections.IEnumerator LoadBundleAssetAndUpdateScrollView()
		{
			foreach (var matchingVO in _matchingVOs) {
				foreach (var unitVO in matchingVO.ownerUnitLists) {
					if (!assetBundleNameToAssetMap.Keys.Contains(unitVO.face_icon_image_path)) {
						yield return RecruitRoomSceneController.LoadAssetBundleAsyncDynamic(unitVO.face_icon_image_path, assetBundleNameToAssetMap);
					}
				}
			}

			UpdateScrollView();
		}
		#endregion

		#region dispose/destroy
		public override void Dispose()
		{
			base.Dispose();
		}
		#endregion
	}
}
