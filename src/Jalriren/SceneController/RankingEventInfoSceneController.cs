/*
 * Shows the ranking event info screen: a balloon message about the event period, the player's
 * event points, the event banner, and three carousel pages for the leaderboard, rank rewards and
 * point rewards. Load asks the proxy for ranking data first and loads the scene only in its
 * callback. LoadScene then builds the asset bundle list and calls Initialize, which fills every
 * page from App.core. Awake wires the tabs and the page indicator so that choosing a tab moves the
 * carousel and a page change selects the matching tab. Tapping a reward icon goes to a catalog
 * detail scene with _disposeFlg cleared, and the way back reloads this scene and initializes it
 * again.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using UnityEngine;
using Scenes.School.Quest;

namespace Jalriren.SceneController
{
	public class RankingEventInfoSceneController : SceneControllerBase
	{
		[SerializeField]
		private BalloonMove			_balloonMove;
		[SerializeField]
		private Text				_balloonMoveText;
		[SerializeField]
		private CarouselRect		_carouselRect;
		[SerializeField]
		private UIIndicator			_uiIndicator;
		[SerializeField]
		private Text				_myPointText;

		[SerializeField]
		private GameObject			_eventBannerGO;
		[SerializeField]
		private GameObject			_selectedTabGO;

		[SerializeField]
		private GameObject			_rankingPageGO;
		[SerializeField]
		private GameObject			_rankingRewardPageGO;
		[SerializeField]
		private GameObject			_playerRewardPageGO;

		[SerializeField]
		private GameObject			_rankingListItemPrefab;
		[SerializeField]
		private GameObject			_eventRankingRewardListItemPrefab;
		[SerializeField]
		private GameObject			_eventPlayerRewardListItemPrefab;

		/// <summary>
		/// When false, Dispose neither clears the list contents nor calls base.Dispose.
		/// OnClickShikihimeIcon clears it for the trip to the catalog detail scene, and its return
		/// callback sets it back to true.
		/// </summary>
		private bool				_disposeFlg = true;

		override public string sceneName { get { return "RankingEventInfo"; } }
        override public string explainText { get { return string.Empty; } }

        override protected void OnQuitCompleteLocal()
        {
            Dispose();
        }

		public override void Dispose()
		{
			if(_disposeFlg)
			{
				Transform[] removeChildren;
				// Each page's Content children are first copied into an array, so the loop works
				// on a fixed list while the objects are destroyed.
				removeChildren = _rankingPageGO.FindDeep("Content").transform.Cast<Transform>().ToArray();
				foreach (Transform child in removeChildren)
				{
					GameObject.Destroy(child.gameObject);
				}
				removeChildren = _rankingRewardPageGO.FindDeep("Content").transform.Cast<Transform>().ToArray();
				foreach (Transform child in removeChildren)
				{
					GameObject.Destroy(child.gameObject);
				}
				removeChildren = _playerRewardPageGO.FindDeep("Content").transform.Cast<Transform>().ToArray();
				foreach (Transform child in removeChildren)
				{
					GameObject.Destroy(child.gameObject);
				}
				// Unhooks the indicator-to-tab handler that Awake set.
				_uiIndicator.onChangeCurrentPage = null;

				base.Dispose();
			}
		}

		public static void Load(Action returnButtonCallback = null)
		{
			// The scene is loaded only after the ranking data request has called back, so
			// Initialize runs after that request.
			App.proxy.rankingEventProxy.GetRankingData(() =>
			{
				LoadScene(returnButtonCallback);
			});
		}

		public static void LoadScene(Action returnButtonCallback = null)
		{
			App.sceneLoader.LoadSceneAsync("RankingEventInfo", (SceneControllerBase c) =>
			{
				var sceneController = c as RankingEventInfoSceneController;
				// The bundle list is rebuilt before Initialize. A supplied return callback is
				// assigned to onReturnButtonClick; without one, only the Awake default, which
				// loads the school scene, is set.
				sceneController.BuildLoadAssetBundleNameList();
				sceneController.Initialize();
				if (returnButtonCallback != null)
				{
					sceneController.onReturnButtonClick = () => returnButtonCallback();
				}
			});

		}

		public void Initialize()
		{
			// During the final-result confirmation period the balloon gives the end of that
			// period; otherwise it gives the event end and points the player to the banner.
			if(App.core.rankingEventInfoVO.confirm_flg)
			{
				_balloonMoveText.text = "最終結果確認期間は\n" + App.core.rankingEventInfoVO.confirm_period_value + "までです。";
			}
			else
			{
				_balloonMoveText.text = "開催期間は" + App.core.rankingEventInfoVO.event_to_value + "までです。\nバナーからイベント遠征地に行けますよ。";
			}

			_myPointText.text = App.core.playerVO.current_event_point + "P";
			_eventBannerGO.GetComponent<WWWTexture>().setTexture(App.core.rankingEventInfoVO.banner_img_path);
			SetRankingPage();
			SetRankingRewardPage();
			SetPlayerRewardPage();
		}

		override protected void Awake()
		{
			base.Awake();

			//戻るボタンの処理
			this.onReturnButtonClickDefault = ()=>
			{
				SchoolSceneController.Load();
			};

			for (var i = 0; i < _selectedTabGO.transform.childCount; i++)
			{
				// A copy of the loop variable, so each tab's closure keeps its own index;
				// capturing i itself would give every tab the value childCount.
				var tmpIndex = i;
				_selectedTabGO.transform.GetChild(tmpIndex).GetComponent<SpriteChangeTab>().onSelectedFunction = ()=>
				{
					this.MoveToOptionalIndex(tmpIndex);
				};
			}
			// Keeps the tab selection in step with the carousel whenever the indicator's current
			// page changes.
			this._uiIndicator.onChangeCurrentPage = (page) => this._selectedTabGO.GetComponent<TabGroup>().SetOptionalTabSelected(page);
			this.onBeforeEnter += ()=>
			{
			};
			this.onEnterComplete += ()=>
			{
				this._balloonMove.StartAnimation();
			};
		}

		public void MoveToOptionalIndex(int index)
		{
			if (this._carouselRect == null) return;
			this._carouselRect.MoveToOptionalIndex(index);
		}

		public void SetRankingPage()
		{
			Transform[] removeChildren;
			removeChildren = _rankingPageGO.FindDeep("Content").transform.Cast<Transform>().ToArray();
			foreach (Transform child in removeChildren)
			{
				GameObject.Destroy(child.gameObject);
			}

			if(App.core.rankingEventInfoVO.confirm_flg)
			{
				// In the confirmation period the time label reads as the final result instead of
				// the last ranking update time.
				_rankingPageGO.FindDeep("TimeText", true).GetComponent<Text>().text = "最終結果";
			}
			else
			{
				_rankingPageGO.FindDeep("TimeText", true).GetComponent<Text>().text = "最終更新:" + App.core.rankingEventInfoVO.ranking_updated_time;
			}

			// Competition ranking over a list expected in descending point order: equal points
			// share a rank, and the next lower point skips ahead by the size of the tie. For
			// points 100, 100, 90: i=0 gives rank 1; i=1 ties, so rankCnt becomes 2 and rank stays
			// 1; i=2 is lower, so rank becomes 1+2=3 and rankCnt resets to 1. A point higher than
			// the previous one matches neither branch and keeps the current rank.
			if(App.core.eventRankingVOs.Count != 0)
			{
				int rank = 1;
				int preRankPoint = 0;
				int rankCnt = 1;
				GameObject content = _rankingPageGO.FindDeep("Content");
				for (var i = 0; i < App.core.eventRankingVOs.Count; i++ )
				{
					var vo = App.core.eventRankingVOs[i];
					var listItem = GameObject.Instantiate(_rankingListItemPrefab);
					if(i != 0)
					{
						if(vo.point < preRankPoint)
						{
							rank += rankCnt;
							rankCnt = 1;
						}
						else if(vo.point == preRankPoint)
						{
							rankCnt++;
						}
					}
					preRankPoint = vo.point;
					listItem.GetComponent<RankingListItem>().SetList(vo, rank);
					listItem.transform.SetParent(content.transform, false);
				}
			}
		}

		public void SetRankingRewardPage()
		{
			Transform[] removeChildren;
			removeChildren = _rankingRewardPageGO.FindDeep("Content").transform.Cast<Transform>().ToArray();
			foreach (Transform child in removeChildren)
			{
				GameObject.Destroy(child.gameObject);
			}
			
			// Only kind 2 entries go on the ranking reward page, sorted by the start of their rank
			// range; SetPlayerRewardPage takes kind 1 entries and sorts them by required points
			// instead.
			var rankingRewardList = App.core.eventRewardVOs.Where(vo => vo.kind == 2).OrderBy(vo => vo.require_rank_from);
			GameObject content = _rankingRewardPageGO.FindDeep("Content");
			foreach (var vo in rankingRewardList)
			{
				var item = GameObject.Instantiate(_eventRankingRewardListItemPrefab);
				item.GetComponent<EventRewardListItem>().Initialize(vo, this.OnClickShikihimeIcon);
				item.transform.SetParent(content.transform, false);
			}
		}

		public void SetPlayerRewardPage()
		{
			Transform[] removeChildren;
			removeChildren = _playerRewardPageGO.FindDeep("Content").transform.Cast<Transform>().ToArray();
			foreach (Transform child in removeChildren)
			{
				GameObject.Destroy(child.gameObject);
			}
			
			var playerRewardList = App.core.eventRewardVOs.Where(vo => vo.kind == 1).OrderBy(vo => vo.require_point);
			GameObject content = _playerRewardPageGO.FindDeep("Content");
			foreach (var vo in playerRewardList)
			{
				var item = GameObject.Instantiate(_eventPlayerRewardListItemPrefab);
				item.GetComponent<EventRewardListItem>().Initialize(vo, this.OnClickShikihimeIcon);
				item.transform.SetParent(content.transform, false);
			}
		}

		public void OnClickShikihimeIcon(int job_code)
		{
			// Ignored while the player is in the tutorial.
			if(App.core.playerVO.is_tutorial) return;

			_disposeFlg = false;
			// Empties the bundle list built in LoadScene before switching scenes.
			loadAssetBundleNameList.Clear();
			
			App.proxy.shikihimeCatalogProxy.Info(job_code, (shikihimeCatalogVO) =>
			{
				ShikihimeCatalogDetailSceneController.Load(shikihimeCatalogVO, 0.0f, ()=>
				{
			        // On return from the catalog detail scene, this scene is loaded again and
			        // initialized from App.core without a new ranking data request; the flag is
			        // then restored on this instance.
			        SceneLoader.Instance.LoadSceneAsync("RankingEventInfo", (SceneControllerBase controller) =>
			        {
			            var captureSceneController = controller as RankingEventInfoSceneController;
			            captureSceneController.Initialize();
			            _disposeFlg = true;
			        });
				}, true);
			});
		}

		public void BuildLoadAssetBundleNameList()
		{
			// Collects the face icon path of every reward in every event reward entry and skips
			// null paths; a path that repeats is added once for each occurrence.
			loadAssetBundleNameList.Clear();

			List<EventRewardItemVO> rewardList = new List<EventRewardItemVO>();
			App.core.eventRewardVOs.ForEach(rewards =>
			{
				rewards.reward_list.ForEach(reward =>
				{
					if (reward.face_icon_path != null)
					{
						rewardList.Add(reward);
					}
				});
			});
			rewardList.ForEach(reward =>
			{
				loadAssetBundleNameList.Add(reward.face_icon_path);
			});
		}

		public void OnClickEventRegionButton()
        {
            // The event region opens only outside the confirmation period. Its returner calls
            // Load, so ranking data is requested again before this scene reappears.
            if(!App.core.rankingEventInfoVO.confirm_flg)
            {
				SoloBattleRegionListScene.Load (true, ()=>
				{
					//このままのシーンを表示したいのでreturner対応
	                RankingEventInfoSceneController.Load();
				});
			}
        }
    }
}
