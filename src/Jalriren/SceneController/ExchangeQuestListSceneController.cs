/*
 * Lists the exchange quests offered for an NPC and opens a quest's detail when its row is tapped.
 * The static Load fetches the quests for an NPC code through the quest proxy, then loads the scene
 * and hands the list to Initialize, which only stores it. The rows are built later, in the
 * before-enter handler. There, quests of type 1 are kept in id order, achieved ones are counted
 * into completeNum, and the rows are given to the scroll view. When no rows remain, a modal opens
 * whose close goes back to the school scene.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.School;
using Scenes.School.Quest;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Jalriren.SceneController
{
    public class ExchangeQuestListSceneController : SceneControllerBase
    {
        /// <summary>
        /// Set by Initialize and read only by the before-enter handler, so Initialize has to run
        /// before the scene is entered.
        /// </summary>
        private List<QuestVO> _questVOs;
        /// <summary>
        /// Rows currently given to the scroll view. Dispose clears them and drops the reference.
        /// </summary>
        private List<QuestsListItemVO> _questListItemVOs;

        public override string sceneName
        {
            get
            {
                return "ExchangeQuestList";
            }
        }

        public override string explainText
        {
            get
            {
                return string.Empty;
            }
        }

        [SerializeField]
        private QuestScrollView _scrollView;

        [SerializeField]
        private BalloonMove balloonMove;

        [SerializeField]
        private Text balloonSerif;

        [SerializeField]
        private Text completeNum;

        public override void Dispose()
        {
            if (_scrollView != null)
            {
                // The view is given an empty list before its own Dispose, so it no longer refers
                // to the rows that are cleared just below.
                _scrollView.Init(new List<QuestsListItemVO>());
                _scrollView.Dispose();
            }
            if(_questListItemVOs != null)
            {
                _questListItemVOs.Clear();
                _questListItemVOs = null;
            }
            base.Dispose();
        }

        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        public static void Load(int npcCode)
        {
            App.proxy.questProxy.LoadQuests(npcCode, delegate (List<QuestVO> questVOs, int code)
            {
                SceneLoader.Instance.LoadSceneAsync("ExchangeQuestList", delegate(SceneControllerBase c)
                {
                    ExchangeQuestListSceneController exchangeQuestListSceneController = c as ExchangeQuestListSceneController;
                    exchangeQuestListSceneController.Initialize(questVOs);
                });
            });
        }

        protected override void Awake()
        {
            base.Awake();
            this.balloonSerif.text = "オヌシ魚は持っておらんか？ワシが望む魚を\n持っていれば、霊珠と交換してやるぞ？";
            onBeforeEnter += delegate
            {
                UpdateExchangequestsScrollView();
            };
            onEnterComplete += delegate
            {
                this.balloonMove.StartAnimation();
            };
            onReturnButtonClickDefault = SchoolSceneController.Load;
        }

        public void Initialize(List<QuestVO> questVOs)
        {
            _questVOs = questVOs;
        }

        private void UpdateExchangequestsScrollView()
        {
            List<QuestVO> exchangeQuestsVos = GetExchangeQuestsList(this._questVOs);
            _questListItemVOs = BuildQuestsListItemVOs(exchangeQuestsVos);

            // Counts the achieved quests among the type-1 quests only. Three such quests with one
            // achieved show 1.
            int achivedQuestsCount = exchangeQuestsVos.Where(questVO => true == questVO.achived).Count();
            completeNum.text = achivedQuestsCount.ToString();

            _scrollView.Init(_questListItemVOs);
            // Runs after the view is filled, so the empty-list window opens over an empty view.
            if (_questListItemVOs.Count <= 0)
            {
                OpenHaveNoQuestItemWindow();
            }
        }

        private void OpenHaveNoQuestItemWindow()
        {
            var window = ConfirmWindow.Build(string.Empty, "交換できる品物がありません", SchoolSceneController.Load, "閉じる");
            WindowManager.OpenWithModal(window, true);
        }

        private List<QuestVO> GetExchangeQuestsList(List<QuestVO> questVOs)
        {
            // Keeps only quest_type 1, ordered by id. Type-1 quests with ids 7 and 3, plus a quest
            // with id 5 of another type, give [3, 7].
            var sortQusetVos = questVOs.Where(questVO => questVO.quest_type == 1)
                               .OrderBy(questVO => questVO.id);

            return sortQusetVos.ToList();
        }

        private List<QuestsListItemVO> BuildQuestsListItemVOs(List<QuestVO> questVOs)
        {
            List<QuestsListItemVO> questsListItemVOs = new List<QuestsListItemVO>();
            foreach (QuestVO questVO in questVOs)
            {
                QuestsListItemVO questsListItemVO = new QuestsListItemVO();
                questsListItemVO.questVO = questVO;
                // Each row's callback opens the detail scene for that row's quest.
                questsListItemVO.callback = ExchangeQuestDetailSceneController.Load;
                questsListItemVOs.Add(questsListItemVO);
            }

            return questsListItemVOs;
        }
    }
}
