/// <summary>
/// レベル制限開放クエストシーンコントローラー
/// </summary>
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.School.Quest;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalriren.SceneController
{
    /// <summary>
    /// Lists trial quests for one NPC across six tabbed scroll views that sit on a carousel, and
    /// lets the player move between them by tab or by page indicator.
    /// </summary>
    public class ReleaseLevelCapQuestSceneController : SceneControllerBase
    {
        public override string sceneName { get { return "ReleaseLevelCapQuest"; } }
        public override string explainText { get { return string.Empty; } }

        [UnityEngine.SerializeField]
        private BalloonMove _balloonMove;

        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text _balloonMoveSerif;

        [UnityEngine.SerializeField]
        private QuestScrollView _scrollView1;

        [UnityEngine.SerializeField]
        private QuestScrollView _scrollView2;

        [UnityEngine.SerializeField]
        private QuestScrollView _scrollView3;

        [UnityEngine.SerializeField]
        private QuestScrollView _scrollView4;

        [UnityEngine.SerializeField]
        private QuestScrollView _scrollView5;

        [UnityEngine.SerializeField]
        private QuestScrollView _scrollView6;

        [UnityEngine.SerializeField]
        private EquipmentIconTextures _equipIconTextures;

        [UnityEngine.SerializeField]
        private CarouselRect _carouselRect;

        [UnityEngine.SerializeField]
        private UIIndicator _uiIndicator;

        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _selectedItemTabGO;

        /// <summary>
        /// Set first by Initialize and replaced by LoadQuest; every rebuild of the scroll views
        /// reads this list.
        /// </summary>
        private List<QuestVO> _questVOs;
        private List<QuestsListItemVO> _questListItemVOs;
        /// <summary>
        /// Kept so that LoadQuest can fetch the same NPC's quests again after the scene is open.
        /// </summary>
        private int _npcCode;

        #region Load

        /// <summary>
        /// シーンをロードします。
        /// データがない場合はロードしません
        /// </summary>
        /// <param name="npcCode">大奥様のコード</param>
        public static void Load(int npcCode,System.Action returnButtonCallback = null)
        {
            // Fetches the quests first and opens the scene only inside the callback, so the
            // scene's setup always receives the fetched list and NPC code.
            App.proxy.questProxy.LoadQuests(npcCode, (questVOs,code) =>
            {
                LoadScene(questVOs, code,returnButtonCallback);
            });
        }
        public void LoadQuest()
        {
            // Fetches again with the stored NPC code and rebuilds every view from the new list;
            // the NPC code passed back to the callback is not used.
            App.proxy.questProxy.LoadQuests(_npcCode, (questVOList,npc) =>
            {
                _questVOs = questVOList;
                UpdateQuestScrollView();
            });
        }

        /// <summary>
        /// シーンをロードします。
        /// </summary>
        /// <param name="questVOs">レベル上限開放クエストVOのリスト</param>
        public static void LoadScene(List<QuestVO> questVOs,int npcCode, System.Action returnButtonCallback = null)
        {
            App.sceneLoader.LoadSceneAsync(
                "ReleaseLevelCapQuest",
                c =>
                {
                    var controller = c as ReleaseLevelCapQuestSceneController;
                    // Adds each quest's icon path to the load list during scene loading;
                    // BuildQuestsListItemVOs later looks up each icon_path in
                    // assetBundleNameToAssetMap, so every quest needs its path registered here.
                    controller.BuildLoadAsseBundleNameList(questVOs);
                },
                c =>
                {
                    var controller = c as ReleaseLevelCapQuestSceneController;
                    // Runs in the second callback, after the first one has registered the icon
                    // paths, so the quest list and NPC code are in place before the scene's
                    // onBeforeEnter handler builds the views.
                    controller.Initialize(questVOs,npcCode);
                    if (returnButtonCallback != null)
                    {
                        // Replaces the default set in Awake, which goes to the school scene, but
                        // only when a callback was supplied.
                        controller.onReturnButtonClick = () =>
                        {
                            returnButtonCallback();
                        };
                    }
                },
                true);
        }

        #endregion Load

        /// <summary>
        /// レベル上限開放クエスト一覧シーンの初期化をします。
        /// </summary>
        /// <param name="questVOList"></param>
        public void Initialize(List<QuestVO> questVOList,int npcCode)
        {
            _questVOs = questVOList;
            _npcCode = npcCode;
        }

        protected override void Awake()
        {
            base.Awake();
            onReturnButtonClickDefault = SchoolSceneController.Load;

            _balloonMoveSerif.text = ("ここでは、式姫のレベル上限を開放する試練を\n取り扱っています。");

            //タブの切り替え
            for (int i = 0; i < _selectedItemTabGO.transform.childCount; i++)
            {
                // Copies the loop index because a lambda captures the variable itself; without the
                // copy every tab would move to the final value of i.
                int tmpIndex = i;
                _selectedItemTabGO.transform.GetChild(tmpIndex).GetComponent<SpriteChangeTab>().onSelectedFunction = () =>
                {
                    MoveToOptionalIndex(tmpIndex);
                };
            }

            //任意のタブに遷移する
            _uiIndicator.onChangeCurrentPage = page =>
            {
                // Keeps the tab highlight in step when the carousel page changes by some means
                // other than a tab press.
                _selectedItemTabGO.GetComponent<TabGroup>().SetOptionalTabSelected(page);
            };

            onBeforeEnter += () =>
            {
                // Builds the lists in this handler rather than in Awake, because _questVOs is set
                // only later by Initialize.
                UpdateQuestScrollView();
            };
            onEnterComplete += () =>
            {
                _balloonMove.StartAnimation();
            };
        }

        public override void Dispose()
        {
            // Each view is disposed only if its reference is still set, then the base cleanup runs
            // last.
            if (_scrollView1 != null)
            {
                _scrollView1.Dispose();
            }
            if (_scrollView2 != null)
            {
                _scrollView2.Dispose();
            }
            if (_scrollView3 != null)
            {
                _scrollView3.Dispose();
            }
            if (_scrollView4 != null)
            {
                _scrollView4.Dispose();
            }
            if (_scrollView5 != null)
            {
                _scrollView5.Dispose();
            }
            if (_scrollView6 != null)
            {
                _scrollView6.Dispose();
            }
            base.Dispose();
        }

        private void UpdateQuestScrollView()
        {
            //縦スクロールの更新
            _questListItemVOs = BuildQuestsListItemVOs(_questVOs);

            // Sends items to a view by tab_type 1 to 6; an item with any other tab_type appears in
            // no view but still counts in the emptiness check below.
            _scrollView1.Init(_questListItemVOs.Where(a => a.questVO.tab_type == 1).ToList());
            _scrollView2.Init(_questListItemVOs.Where(a => a.questVO.tab_type == 2).ToList());
            _scrollView3.Init(_questListItemVOs.Where(a => a.questVO.tab_type == 3).ToList());
            _scrollView4.Init(_questListItemVOs.Where(a => a.questVO.tab_type == 4).ToList());
            _scrollView5.Init(_questListItemVOs.Where(a => a.questVO.tab_type == 5).ToList());
            _scrollView6.Init(_questListItemVOs.Where(a => a.questVO.tab_type == 6).ToList());

            // When there are no quests at all, the player sees a dialog instead of six empty tabs.
            if (_questListItemVOs.Count <= 0)
            {
                ShowEmptyQuest();
            }
        }

        /// <summary>
        /// 解放条件順でソートする
        /// </summary>
        /// <param name="questVOs"></param>
        /// <returns></returns>
        private List<QuestVO> GetFilterdQuestsList(List<QuestVO> questVOs)
        {
            // Higher status comes first, and within one status a lower sort_order comes first; for
            // example, (status 2, order 5), (0, 1) and (2, 3) come out as (2, 3), (2, 5), (0, 1).
            return questVOs.OrderByDescending(questVO => questVO.status).ThenBy(questVO => questVO.sort_order).ToList();
        }

        /// <summary>
        /// スクロールビュー上のタブを押した時の処理
        /// </summary>
        /// <param name="index"></param>
        public void MoveToOptionalIndex(int index)
        {
            // Without a carousel, a tab press does nothing rather than failing.
            if (_carouselRect == null)
            {
                return;
            }
            _carouselRect.MoveToOptionalIndex(index);
        }

        /// <summary>
        /// VOリストからクエストリストアイテムVOリストを作成します。
        /// </summary>
        /// <param name="questVOs"></param>
        /// <returns></returns>
        private List<QuestsListItemVO> BuildQuestsListItemVOs(List<QuestVO> questVOs)
        {
            var questListItemVOs = new List<QuestsListItemVO>();
            // Builds the items in sorted order, so each per-tab list in UpdateQuestScrollView
            // keeps that same order.
            var tmp = GetFilterdQuestsList(questVOs);
            foreach (QuestVO tmpQuestVO in tmp)
            {
                var questsListItemVO = new QuestsListItemVO();
                questsListItemVO.questVO = tmpQuestVO;
                questsListItemVO.equipmentIconTextures = _equipIconTextures;
                // Selecting an item opens the info scene for that quest.
                questsListItemVO.callback = (m) => ReleaseLevelCapQuestInfoSceneController.Load(m);
                // Runs the receive action by fetching all quests again and refreshing every view.
                questsListItemVO.callbackReceive = ()=>LoadQuest();
                // Takes the face texture from an asset loaded with the scene; the cast fails at
                // runtime if that asset is not a Texture2D.
                questsListItemVO.unitFaceTexture = (UnityEngine.Texture2D)assetBundleNameToAssetMap[tmpQuestVO.icon_path];
                questListItemVOs.Add(questsListItemVO);
            }



            return questListItemVOs;
        }
        public void BuildLoadAsseBundleNameList( List<QuestVO> questVOs)
        {
            foreach (var questVO in questVOs)
            {
                loadAssetBundleNameList.Add(questVO.icon_path);
            }
        }

        protected override void OnQuitCompleteLocal()
        {
            // Releases the scroll views once the scene has finished quitting.
            Dispose();
        }

        private void ShowEmptyQuest()
        {
            // Closing the dialog sends the player back to the school scene.
            ConfirmWindow confirmWindow = ConfirmWindow.Build("確認", "試練がありません", () =>
            {
                SchoolSceneController.Load();
            },
            "閉じる");
            // The dialog is opened modally, so the rest of the scene cannot be used while it is
            // open.
            WindowManager.OpenWithModal(confirmWindow, true);
        }
    }
}
