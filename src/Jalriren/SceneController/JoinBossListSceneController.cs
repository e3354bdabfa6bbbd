/*
 * Shows the raid bosses the player can currently join as a scrolling list, and routes the player
 * from there into a room list, a random room or a password room. Load fetches the boss list before
 * the scene loads, queues each boss icon for loading, and then calls Initialize with the same
 * list. Initialize stores the list in _matchingVOs, which every later step reads. The rows are
 * built in onBeforeEnter from the loaded icons. Each row gets callbacks back into this controller
 * for clicks, the detail view and the registration counter, and the saved RaidWatchCodes are
 * trimmed to bosses still listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using LitJson;
using Scenes.School.Raidmatching;
using Scenes.Shared.RaidWatch;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class JoinBossListSceneController : SceneControllerBase
	{
		[SerializeField]
		private GameObject _raidBossDetailWindowPrefab;

		[SerializeField]
		private Texture2D[] _lampTextures;

		private List<MatchingVO> _matchingVOs;

		[SerializeField]
		private BalloonMove _balloonMove;

		[SerializeField]
		private Text _balloonSerif;

		[SerializeField]
		private RaidBossesScrollView _scrollView;

		[SerializeField]
		private Text _resistNum;

		[SerializeField]
		private InputPasswordWindow _inputPasswordWindow;
		[SerializeField]
		private Button _customizeStampButton;
		[SerializeField]
		private GameObject _customizeStampWindowPrefab;

		/// <summary>
		/// Stored by Initialize and run once there; a refresh through OnClickUpdateButton replaces
		/// it with null.
		/// </summary>
		private Action _openEventEnemyPointWindow;

		public override string sceneName
		{
			get
			{
				return "JoinBossList";
			}
		}

		public override DisplayType displayType
		{
			get
			{
				return DisplayType.Main;
			}
		}

		public static void Load(Action callback = null, AppLoader.ErrorCallback errorCallback = null, Action openEventEnemyPointWindow = null)
		{
			// The list is requested before the scene loads, so both scene callbacks get the same
			// data. The first callback queues icon paths, so assetBundleNameToAssetMap holds them
			// when onBeforeEnter builds the rows. The second callback initializes once the scene
			// is ready.
			Core.App.proxy.matchingProxy.LoadOpenPossibleEnemyList(1, delegate(List<MatchingVO> matchingVO)
			{
				SceneLoader.Instance.LoadSceneAsync("JoinBossList", delegate(SceneControllerBase c)
				{
					JoinBossListSceneController joinBossListSceneController = c as JoinBossListSceneController;
					joinBossListSceneController.BuildLoadAsseBundleNameList(matchingVO);
				}, delegate(SceneControllerBase c)
				{
					JoinBossListSceneController joinBossListSceneController = c as JoinBossListSceneController;
					joinBossListSceneController.Initialize(matchingVO, openEventEnemyPointWindow);
					if (callback != null)
					{
						callback();
					}
				});
			}, errorCallback);
		}

		public void Initialize(List<MatchingVO> matchingVOs, Action openEventEnemyPointWindow = null)
		{
			_matchingVOs = matchingVOs;
			_openEventEnemyPointWindow = openEventEnemyPointWindow;
			if (_openEventEnemyPointWindow != null)
			{
				_openEventEnemyPointWindow();
			}
			// Saved watch codes are narrowed to bosses in the new list. For example, saved codes
			// {A, B} with listed bosses A and C leave [A]. The result is saved before the counter
			// text is refreshed.
			RaidWatchCodes instance = SavableSingleton<RaidWatchCodes>.Instance;
			instance.codes = Enumerable.Where(_matchingVOs, (MatchingVO vo) => instance.codes.Contains(vo.enemyPopVO.code)).Select(delegate(MatchingVO vo)
			{
				return vo.enemyPopVO.code;
			}).ToList();
			SavableSingleton<RaidWatchCodes>.Instance.Save();
			OnUpdateResistNum();
		}

		protected override void OnEnable()
		{
			// The matching-list channel opens only after the private channel's promise resolves,
			// because the second call is chained through Then.
			Core.App.proxy.fayeProxy.SetConnectionErrorCallback();
			Core.App.proxy.fayeProxy.OpenPrivateCh().Then<int>(delegate(int i)
			{
				return Core.App.proxy.fayeProxy.OpenMatchingListCh();
			});
		}

		protected override void Awake()
		{
			base.Awake();
			_balloonSerif.text = "どの協力戦に参加しますか？「曜日ボーナス」が表示されていると、報酬が多いみたいですよ。";
			// Handlers are added with +=, which keeps any the base class already
			// registered.
			onBeforeEnter += (Action)delegate
			{
				// The balloon is hidden before the rows exist and only grows in onEnterComplete,
				// so its animation starts after the enter transition.
				_balloonMove.SetLocalScaleZero();
				List<PopBossesListItemVO> list = BuildPopBossesListItemVO();
				_scrollView.Init(list);
			};
			onEnterComplete += (Action)delegate
			{
				_balloonMove.StartAnimation();
			};
			onReturnButtonClickDefault = delegate
			{
				SchoolSceneController.Load();
			};
		}

		/// <summary>
		/// Builds one row model per entry in _matchingVOs, keeping the list order. It looks up each
		/// icon by icon_path in assetBundleNameToAssetMap, so that icon must already be loaded.
		/// </summary>
		private List<PopBossesListItemVO> BuildPopBossesListItemVO()
		{
			List<PopBossesListItemVO> list = new List<PopBossesListItemVO>();
			foreach (MatchingVO _matchingVO in _matchingVOs)
			{
				PopBossesListItemVO popBossesListItemVO = new PopBossesListItemVO();
				popBossesListItemVO.matchingVO = _matchingVO;
				popBossesListItemVO.lampTextures = _lampTextures;
				popBossesListItemVO.iconTexture = (assetBundleNameToAssetMap[_matchingVO.enemyUnitVO.icon_path] as Texture2D);
				popBossesListItemVO.onClick = OnClickListItem;
				popBossesListItemVO.onClickDetailButton = OnClickRaidBossDetailButton;
				popBossesListItemVO.onUpdateResistNum = OnUpdateResistNum;
				list.Add(popBossesListItemVO);
			}
			return list;
		}

		private void OnClickListItem(MatchingVO matchingVO)
		{
			// The party is fetched first so that the room list receives both the rooms for this
			// boss and the player's current units.
			Core.App.proxy.unitProxy.LoadSelfPartyUnitsInfo(delegate(List<PartyVO> partyVOs)
			{
				List<UnitVO> unitVOs = GetPartyUnitVOs(partyVOs);
				Core.App.proxy.matchingProxy.LoadEnemyPopList(matchingVO.enemyPopVO, delegate(List<MatchingVO> matchingVOs)
				{
					SceneLoader.Instance.LoadSceneAsync("JoinRoomList", delegate(SceneControllerBase c)
					{
						JoinRoomListSceneController joinRoomListSceneController = c as JoinRoomListSceneController;
						joinRoomListSceneController.BuildLoadAsseBundleNameList(matchingVOs, matchingVO.enemyUnitVO.icon_path, unitVOs);
					}, delegate(SceneControllerBase c)
					{
						JoinRoomListSceneController joinRoomListSceneController = c as JoinRoomListSceneController;
						joinRoomListSceneController.Initialize(matchingVOs, matchingVO.enemyPopVO, matchingVO.enemyUnitVO.name, matchingVO.have_require_item_num, matchingVO.have_require_upper_item_num, matchingVO.enemyUnitVO.icon_path);
						joinRoomListSceneController.SetUnitVOs(unitVOs);
					});
				});
			});
		}

		/// <summary>
		/// Sorts the parties by index, picks the current one, and returns its units in slot order 0
		/// to 2, skipping empty slots. Indexing partyVOs by partyIndex assumes the party indices
		/// run from 0 with no gaps, so that after the sort each list position equals its index.
		/// </summary>
		private List<UnitVO> GetPartyUnitVOs(List<PartyVO> partyVOs)
		{
			partyVOs.Sort(delegate(PartyVO a, PartyVO b)
			{
				return a.index - b.index;
			});
			List<UnitVO> list = new List<UnitVO>();
			int partyIndex = GetPartyIndex(partyVOs);
			for (int i = 0; i < 3; i++)
			{
				UnitVO unitVO = null;
				// A slot with no unit_info entry, or one without a unit_id, adds nothing, so the
				// list may hold fewer than three units.
				Dictionary<string, int> dictionary = FindUnitInfo(partyVOs[partyIndex].unit_info, i);
				if (dictionary != null && dictionary.ContainsKey("unit_id"))
				{
					int unit_id = dictionary["unit_id"];
					unitVO = Core.App.core.unitVOs.Find((UnitVO x) => unit_id == x.id);
					list.Add(unitVO);
				}
			}
			return list;
		}

		/// <summary>
		/// Returns the first entry whose unit_index matches, or null when none does. Every entry
		/// must carry a unit_index key for the lookup to succeed.
		/// </summary>
		private Dictionary<string, int> FindUnitInfo(List<Dictionary<string, int>> unitInfoList, int unitIndex)
		{
			foreach (Dictionary<string, int> unitInfo in unitInfoList)
			{
				if (unitInfo["unit_index"] == unitIndex)
				{
					return unitInfo;
				}
			}
			return null;
		}

		private int GetPartyIndex(List<PartyVO> partyVOs)
		{
			// Falls back to party 0 when no party is flagged current.
			int result = 0;
			foreach (PartyVO partyVO in partyVOs)
			{
				if (partyVO.current)
				{
					result = partyVO.index;
					break;
				}
			}
			return result;
		}

		private void OnClickRaidBossDetailButton(MatchingVO matchingVO, Texture2D iconTexture)
		{
			RaidBossDetailWindow component = UnityEngine.Object.Instantiate(_raidBossDetailWindowPrefab).GetComponent<RaidBossDetailWindow>();
			component.Initialize(matchingVO, iconTexture, _lampTextures, MatchingVO.DROP_TYPE_BOTH);
			WindowManager.OpenWithModal(component);
		}

		private void OnUpdateResistNum()
		{
			// Shows the registered count against the cap of 5 that JoinBossesListItem enforces,
			// for example "登録数\n2/5".
			int num = SavableSingleton<RaidWatchCodes>.Instance.codes.Count();
			_resistNum.text = "登録数\n" + num + "/" + 5;
		}

		public void OnClickUpdateButton()
		{
			// Initialize runs without the point-window callback, so that window does not reopen on
			// refresh. The rows are then rebuilt by the coroutine instead of by onBeforeEnter.
			Core.App.proxy.matchingProxy.LoadOpenPossibleEnemyList(1, delegate(List<MatchingVO> matchingVO)
			{
				Initialize(matchingVO);
				StartCoroutine(LoadIconsAndInitScrollView());
			});
		}

		/// <summary>
		/// A boss that appeared since the scene loaded brings an icon that is not loaded yet; the
		/// rows are built once every icon is in assetBundleNameToAssetMap.
		/// </summary>
		private System.Collections.IEnumerator LoadIconsAndInitScrollView()
		{
			foreach (MatchingVO vo in _matchingVOs)
			{
				yield return RecruitRoomSceneController.LoadAssetBundleAsyncDynamic(vo.enemyUnitVO.icon_path, assetBundleNameToAssetMap);
			}
			List<PopBossesListItemVO> list = BuildPopBossesListItemVO();
			_scrollView.Init(list);
		}

		public void OnClickCustomizeStampButton()
		{
			Core.App.proxy.inventoryProxy.LoadInventory(delegate
			{
				CustomizeStampWindow component = Instantiate(_customizeStampWindowPrefab).GetComponent<CustomizeStampWindow>();
				component.Initialize();
				WindowManager.OpenWithModal(component);
			});
		}

		/// <summary>
		/// Adds every icon path to the scene's load list; Load calls this before the scene finishes
		/// loading.
		/// </summary>
		public void BuildLoadAsseBundleNameList(List<MatchingVO> matchingVOs)
		{
			matchingVOs.ForEach(delegate(MatchingVO vo)
			{
				loadAssetBundleNameList.Add(vo.enemyUnitVO.icon_path);
			});
		}

		/// <summary>
		/// Clears the rows when leaving the scene, via Dispose below.
		/// </summary>
		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		public void OnClickRandomMatchButton()
		{
			// On success, the party is loaded before moving to the room scene. On failure, a
			// yes/no window offers a retry that calls this method again.
			Core.App.proxy.matchingProxy.join_random(delegate(MatchingVO newMatchingVO)
			{
				Core.App.proxy.unitProxy.LoadSelfPartyUnitsInfo(delegate(List<PartyVO> partyVOs)
				{
					List<UnitVO> unitVOs = GetPartyUnitVOs(partyVOs);
					SceneLoader.Instance.LoadSceneAsync("JoinRoom", delegate(SceneControllerBase c)
					{
						JoinRoomSceneController joinRoomSceneController = c as JoinRoomSceneController;
						joinRoomSceneController.BuildLoadAsseBundleNameList(newMatchingVO);
					}, delegate(SceneControllerBase c)
					{
						// When the joined boss is also in the shown list, the list's enemyPopVO
						// and held item counts are used. Otherwise the values returned by the join
						// are kept.
						MatchingVO matchingVO = _matchingVOs.FirstOrDefault((MatchingVO vo) => vo.enemyPopVO.code == newMatchingVO.enemyPopVO.code);
						if (matchingVO != null)
						{
							newMatchingVO.enemyPopVO.drop_items = matchingVO.enemyPopVO.drop_items;
							newMatchingVO.enemyPopVO = matchingVO.enemyPopVO;
							newMatchingVO.have_require_item_num = matchingVO.have_require_item_num;
							newMatchingVO.have_require_upper_item_num = matchingVO.have_require_upper_item_num;
						}
						JoinRoomSceneController joinRoomSceneController = c as JoinRoomSceneController;
						joinRoomSceneController.Initialize(newMatchingVO, unitVOs);
					});
				});
			}, delegate
			{
				WindowManager.OpenWithModal(YesNoWindow.Build("確認", "参加可能な部屋がありません。", OnClickRandomMatchButton, null, "もう一度", "やめる"));
			});
		}

		public void OnClickPasswordMatchingButton()
		{
			// The serialized window is cloned, so the original stays untouched and each prompt
			// starts fresh.
			GameObject obj = Instantiate(_inputPasswordWindow.gameObject);
			InputPasswordWindow component = obj.GetComponent<InputPasswordWindow>();
			component.Initialize("友達から教えてもらった\n4桁の数字を入力してください。", delegate(string password)
			{
				// An invalid entry shows a notice whose button reopens the prompt by calling this
				// method again.
				if (PasswordArea.ValidatePassword(password))
				{
					Core.App.proxy.unitProxy.LoadSelfPartyUnitsInfo(delegate(List<PartyVO> partyVOs)
					{
						// The party is loaded before the join request, so the units are ready when
						// the room scene initializes.
						Core.App.proxy.matchingProxy.password_join(password, delegate(MatchingVO newMatchingVO)
						{
							List<UnitVO> unitVOs = GetPartyUnitVOs(partyVOs);
							SceneLoader.Instance.LoadSceneAsync("JoinRoom", delegate(SceneControllerBase c)
							{
								JoinRoomSceneController joinRoomSceneController = c as JoinRoomSceneController;
								joinRoomSceneController.BuildLoadAsseBundleNameList(newMatchingVO);
							}, delegate(SceneControllerBase c)
							{
								MatchingVO matchingVO = _matchingVOs.FirstOrDefault((MatchingVO vo) => vo.enemyPopVO.code == newMatchingVO.enemyPopVO.code);
								if (matchingVO != null)
								{
									newMatchingVO.enemyPopVO.drop_items = matchingVO.enemyPopVO.drop_items;
									newMatchingVO.enemyPopVO = matchingVO.enemyPopVO;
									newMatchingVO.have_require_item_num = matchingVO.have_require_item_num;
									newMatchingVO.have_require_upper_item_num = matchingVO.have_require_upper_item_num;
								}
								JoinRoomSceneController joinRoomSceneController = c as JoinRoomSceneController;
								joinRoomSceneController.Initialize(newMatchingVO, unitVOs);
							});
						}, delegate(int errorReason)
						{
							string empty = string.Empty;
							// Maps each join failure code to its message. A code with no case
							// leaves the message body empty.
							switch (errorReason)
							{
							case 2:
								empty = "戦闘出発済の部屋です";
								break;
							case 1:
								empty = "人数が満員に達しています";
								break;
							case 3:
								empty = "部屋が存在しません";
								break;
							case 4:
								empty = "主催者不在のため、この募集は取り消されました";
								break;
							case 5:
								empty = "この部屋に参加できません";
								break;
							}
							WindowManager.OpenWithModal(ConfirmWindow.Build("参加できません", empty, null, "閉じる"));
						});
					});
				}
				else
				{
					WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "4桁の数字を入力してください。", delegate
					{
						OnClickPasswordMatchingButton();
					}, "閉じる"));
				}
			});
			WindowManager.OpenWithModal(component);
		}

		public override void Dispose()
		{
			// Emptying the scroll view before base disposal lets the rows release themselves; each
			// row's Dispose destroys its game object.
			_scrollView.Init(new List<PopBossesListItemVO>());
			base.Dispose();
		}
	}
}
