/*
 * Lists the stories as buttons in a scroll view and plays the chosen one. On each scene entry the
 * old buttons are destroyed and new ones built from App.core.storyVOs. A click fetches that
 * story's scenes, plays them and then reloads this scene, showing a first-clear reward notice
 * before the reload when the server flags one.
 */
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Jalriren.SceneController
{
    public class StoryListSceneController : SceneControllerBase
    {
        [SerializeField] private GameObject storyButtonPrefab;
        [SerializeField] private ScrollRect _scrollRect;
        
        public override string sceneName {
            get { return "StoryList"; }
        }
        
        public override string explainText {
            get { return String.Empty; }
        }

        protected override void Awake()
        {
            base.Awake();
            
            // シーンに入ったら実行する
            onBeforeEnter += () =>
            {
                // Clearing first keeps re-entries from stacking duplicate buttons; Dispose also
                // turns inertia off, so it is switched back on afterwards.
                Dispose();
                _scrollRect.inertia = true;
                CreateStoryButtons(App.core.storyVOs);
            };
            
            // シーンから出ていく前に実行する
            onBeforeQuit += () =>
            {
                // Turns scroll inertia off before leaving; entry turns it back on.
                _scrollRect.inertia = false;
            };

            // ButtonGroupのBackボタンのイベントを設定
            onReturnButtonClickDefault = () =>
            {
                MainMenuSceneController.Load(null);
            };
        }
        
        public void CreateStoryButtons(List<StoryVO> storyVOList)
        {
            foreach(StoryVO vo in storyVOList)
            {
                var go = GameObject.Instantiate(storyButtonPrefab);
                go.transform.SetParent(_scrollRect.content.transform, false);

                var btn = go.GetComponent<Button>();
                // The wrapper is invoked at once with vo, so each listener closes over its own
                // story object.
                btn.onClick.AddListener(new Func<StoryVO, UnityAction>(targetVO => {
                    return () =>
                    {
                        App.proxy.storyProxy.StoryScenes (targetVO.code, (updatedStoryVO) => {
                            // When a reward was earned, the reload waits until the player closes
                            // the notice.
                            if (updatedStoryVO.is_achieve_reward)
                            {
                                StoryManager.Instance.storyPlay (updatedStoryVO, () => {
                                    WindowManager.OpenWithModal(ConfirmWindow.Build ("確認", "初回クリア報酬を獲得しました！", () => {
                                        SceneLoader.Instance.LoadSceneAsync ("StoryList");
                                    }, "閉じる"), true);
                                });
                            }
                            else {
                                StoryManager.Instance.storyPlay(updatedStoryVO, () =>
                                {
                                    SceneLoader.Instance.LoadSceneAsync("StoryList");	
                                });
                            }
                        });
                    };
                }).Invoke(vo));
                
                var text = go.GetComponentInChildren<Text>();
                // The first Text in the button shows the story title.
                text.text = vo.title;
            }
        }

        public override void Dispose()
        {
            // 既存のオブジェクトを削除
            foreach(Transform child in _scrollRect.content.transform)
            {
                // Removes every button built by an earlier CreateStoryButtons call.
                GameObject.Destroy(child.gameObject);
            }
            
            // ScrollRectを固定
            _scrollRect.inertia = false;
            
            base.Dispose();
        }
        
    }
}
