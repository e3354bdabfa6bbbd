/*
 * Shows the quest list for one npc code as four tabbed scroll views. Quests arrive from
 * questProxy, hidden ones are dropped and the rest are sorted and wrapped in list item VOs. Those
 * items are then split across the views by tab_kind, and each tab shows a badge count. Tabs,
 * carousel and page indicator are linked so that changing one moves the others. While the scene is
 * shown, a one-second timer counts up a value on in-progress quests. LoadQuest fetches the list
 * again and rebuilds everything, and list items and the bulk-receive flow call it after rewards
 * change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.Core;
using System.Linq;
using Jalriren.UI;
using System;
using Scenes.School.Quest;
using UniRx;

namespace Jalriren.SceneController
{
    public class QuestSceneController : SceneControllerBase
    {
        [SerializeField]
        BalloonMove _balloonMove = null;
        [SerializeField]
        Text _balloonMoveSerif = null;

        [SerializeField]
        QuestScrollView _dailyScrollView = null;
        [SerializeField]
        QuestScrollView _weeklyScrollView = null;
        [SerializeField]
        QuestScrollView _subjugationScrollView = null;
        [SerializeField]
        QuestScrollView _achievementScrollView = null;

        [SerializeField]
        EquipmentIconTextures _equipIconTextures = null;
        [SerializeField]
        CarouselRect _carouselRect = null;
        [SerializeField]
        UIIndicator _uiIndicator = null;
        [SerializeField]
        GameObject _tabTypesGO = null;

        List<QuestVO> _questVOs = null;
        List<QuestsListItemVO> _questListItemVOs = null;

        /// <summary>
        /// Kept so LoadQuest can fetch the same npc's quests again.
        /// </summary>
        int _npcCode;

        /// <summary>
        /// The current one-second timer; each rebuild replaces it, and Dispose stops it.
        /// </summary>
        IDisposable _timersSubscription;

        #region ===== Property =====
        public override string sceneName
        {
            get { return "Quest"; }
        }

        public override string explainText
        {
            get
            {
                return string.Empty;
            }
        }
        #endregion

        #region ===== Static Method =====
        /// <summary>
        /// Fetches the quests first, then loads the scene with them.
        /// </summary>
        public static void Load(int npcCode, Action returnButtonCallback = null)
        {
            App.proxy.questProxy.LoadQuests(npcCode, (questVOs, code) => { LoadScene(questVOs, code, returnButtonCallback); });
        }

        /// <summary>
        /// Given to every list item as callbackReceive, so receiving a reward reloads and redraws
        /// the list and the badges.
        /// </summary>
        public void LoadQuest()
        {
            App.proxy.questProxy.LoadQuests(_npcCode, (questVOList, npc) =>
            {
                _questVOs = questVOList;

                // 表示していたら更新する
                UpdateQuestScrollView();

                // タブのバッジを更新する
                UpdateTabBadge();
            });
        }

        /// <summary>
        /// Initialize runs inside the load callback. A given returnButtonCallback replaces the
        /// return action; without one, the default set in Awake returns to the school scene.
        /// </summary>
        public static void LoadScene(List<QuestVO> questVOs, int npcCode, Action returnButtonCallback = null)
        {
            App.sceneLoader.LoadSceneAsync("Quest", c =>
            {
                QuestSceneController questSceneController = c as QuestSceneController;
                questSceneController.Initialize(questVOs, npcCode);

                if (returnButtonCallback != null) 
                {
                    questSceneController.onReturnButtonClick = () =>
                    {
                        returnButtonCallback();
                    };
                }
            });
        }
        #endregion

        #region ===== LifeCycle =====
        // SceneLoadされたら必ず最初に呼ばれるメソッド
        public void Initialize(List<QuestVO> questVOList, int npcCode)
        {
            _questVOs = questVOList;
            _npcCode = npcCode;
        }

        protected override void Awake()
        {
            base.Awake();

            onReturnButtonClickDefault = SchoolSceneController.Load;

            _balloonMoveSerif.text = "ここでは、さまざまな試練を取り扱っています。\nお好きな試練に挑んでみるといいですよ〜。";

            // タブ切替えにスクロールビューを連動させる
            for (int i = 0; i < _tabTypesGO.transform.childCount; i++)
            {
                // クロージャ用にインデックスを退避
                var tmpIndex = i;

                // Child i of the tab group moves the carousel to page i; tmpIndex gives each
                // lambda its own copy, since the loop variable i is shared by all iterations.
                _tabTypesGO.transform.GetChild(tmpIndex).GetComponent<SpriteChangeTab>().onSelectedFunction = () => MoveToOptionalIndex(tmpIndex);
            }

            // indicatorのページ変更にタブを連動させる
            _uiIndicator.onChangeCurrentPage = delegate (Int32 page)
            {
                // Page changes select the matching tab; together with the tab handlers above, this
                // keeps tabs and pages in step either way.
                _tabTypesGO.GetComponent<TabGroup>().SetOptionalTabSelected(page);
            };

            // Builds the views from the data Initialize set, before the scene appears.
            onBeforeEnter += () =>
            {
                UpdateQuestScrollView();
                UpdateTabBadge();
            };

            onEnterComplete += () =>
            {
                _balloonMove.StartAnimation();
            };
        }

        /// <summary>
        /// Views are null-checked before disposal; the timer is always stopped so it cannot keep
        /// ticking after the scene quits.
        /// </summary>
        public override void Dispose()
        {
            if (_dailyScrollView != null) _dailyScrollView.Dispose();
            if (_weeklyScrollView != null) _weeklyScrollView.Dispose();
            if (_subjugationScrollView != null) _subjugationScrollView.Dispose();
            if (_achievementScrollView != null) _achievementScrollView.Dispose();

            DisposeTimerSubscription();

            base.Dispose();
        }
        #endregion



        // 情報更新するときに呼ぶ
        void UpdateQuestScrollView()
        {
            // Rebuilds all item VOs from _questVOs, so every leftSecFromAPICalled starts again at
            // 0.
            _questListItemVOs = BuildQuestsListItemVOs(_questVOs);

            // Subscribe する前に前回の Subscribe を行っていたら停止しておく
            DisposeTimerSubscription();
            // 残り時間でレフレッシュボタンを押すことができるようにさせるため subscribe
            _timersSubscription = Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ => {

                // 進行中の依頼
                _questListItemVOs
                    .Where(questListItemVOs => questListItemVOs.questVO.status == -1)
                    .ForEach(questListItemVOs => {
                        // Each second adds 1 to every quest whose status is -1, which the comment
                        // above calls in progress.
                        ++questListItemVOs.leftSecFromAPICalled.Value;
                    });

            });


            // tab_kind values 0 to 3 map to the four views; quests with any other tab_kind appear
            // in no view.
            _dailyScrollView.Init(GetQuestListItemVOsFilterdByKind(0));
            _weeklyScrollView.Init(GetQuestListItemVOsFilterdByKind(1));
            _subjugationScrollView.Init(GetQuestListItemVOsFilterdByKind(2));
            _achievementScrollView.Init(GetQuestListItemVOsFilterdByKind(3));

            // 表示できる依頼がなければ通知する
            if (_questListItemVOs.Count <= 0) ShowEmptyQuest();
        }

        List<QuestVO> GetFilterdQuestsList(List<QuestVO> questVOs)
        {
            // Drops quest_type 1 and sorts by status descending, then by sort_order; for example,
            // status 2 quests come before status -1 quests.
            var filteredQuestVOs = from questVO in questVOs
                                   where questVO.quest_type != 1 //隠しクエストのみ表示しない
                                   orderby questVO.status descending, questVO.sort_order
                                   select questVO;
            return filteredQuestVOs.ToList();
        }

        void UpdateTabBadge()
        {
            // タブに 受注可能問わず 受注してない依頼状態のものの数をいれておく
            for (int i = 0; i < _tabTypesGO.transform.childCount; i++)
            {
                var tmpIndex = i;
                // Each tab's badge counts the quests on that tab with status 2.
                _tabTypesGO.transform.GetChild(tmpIndex).GetComponent<SpriteChangeTab>().SetCountBadge(_questListItemVOs.Where(a => (a.questVO.tab_kind == tmpIndex && a.questVO.status == 2)).Count());
            }
        }

        List<QuestsListItemVO> GetQuestListItemVOsFilterdByKind(int kind)
        {
            return _questListItemVOs.Where(a => a.questVO.tab_kind == kind).ToList();
        }


        void DisposeTimerSubscription() 
        {
            if (_timersSubscription != null) {
                _timersSubscription.Dispose();
                _timersSubscription = null;
            }
        }

        /// <summary>
        /// Each item gets the shared icon textures, opens the quest info scene when tapped, and
        /// calls LoadQuest after receiving.
        /// </summary>
        List<QuestsListItemVO> BuildQuestsListItemVOs(List<QuestVO> questVOs)
        {
            var questListItemVOs = new List<QuestsListItemVO>();
            var filteredQuestVOs = GetFilterdQuestsList(questVOs);
            foreach (var filteredQuestVO in filteredQuestVOs)
            {
                var vo = new QuestsListItemVO();
                vo.questVO = filteredQuestVO;
                vo.equipmentIconTextures = _equipIconTextures;
                vo.callback = QuestInfoSceneController.Load;
                vo.callbackReceive = LoadQuest;
                vo.leftSecFromAPICalled = new ReactiveProperty<float>(0);
                questListItemVOs.Add(vo);
            }
            return questListItemVOs;
        }

        #region ===== UI Event =====
        // 指定インデックスのページへ移動する
        public void MoveToOptionalIndex(int index)
        {
            if (_carouselRect == null) return;


            _carouselRect.MoveToOptionalIndex(index);

        }

        public void SetTabSelected(int index) 
        {
            _tabTypesGO.GetComponent<TabGroup>().SetOptionalTabSelected(index);
        }

        /// <summary>
        /// After the player confirms, all rewards are claimed. Closing the notice opens the exp
        /// result scene when resultVO.exp is above 0, and otherwise reloads this list.
        /// </summary>
        public void OnClickAllReceiveButton()
        {
            WindowManager.OpenWithModal(YesNoWindow.Build("確認", "達成できる試練の報酬をすべて受け取りますか？\n\n\n<size=22><color=red>※上限を超えてしまうアイテムは\n消えてしまいます。\n※達成後に物語が発生する試練は\n受け取りできません。</color></size>", () => {

                //yes
                App.proxy.questProxy.CompleteAll((resultVO) =>
                {
                    ConfirmWindow confirmWindow = ConfirmWindow.Build("確認", "報酬を受け取りました", () =>
                    {
                        if (resultVO != null && resultVO.exp > 0)
                        {
                            // QuestVO生成
                            var questVO = new QuestVO();
                            questVO.title = "試練の一括受取";
                            questVO.reward_exp = resultVO.exp;
                            // The result scene's close button reloads the quest scene with this
                            // npc_code.
                            questVO.npc_code = 101;

                            QuestResultExpSceneController.LoadScene(questVO, resultVO, false);
                        }
                        else
                        {
                            LoadQuest();
                        }
                    }, "閉じる");

                    WindowManager.OpenWithModal(confirmWindow, true);
                });
            }, null, "はい", "いいえ", true), true);
        }
        #endregion

        #region ===== Override =====
        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }
        #endregion


        /// <summary>
        /// Runs when filtering leaves no quests; closing it leaves for the school scene.
        /// </summary>
        void ShowEmptyQuest() 
        {
            var s = ConfirmWindow.Build("確認", "受注できる試練がありません", () =>
            {
                SchoolSceneController.Load();
            }, "閉じる");

            WindowManager.OpenWithModal(s, true);
        }
    }
}
