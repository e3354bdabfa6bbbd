/*
 * Loads the PlayTutorialStory scene and plays a story in it. Load waits for the scene's
 * controller, and Init loads the story list and fetches the story for the given code. That story
 * goes to StoryManager together with the caller's callback.
 */
using System;

using UnityEngine;

using Jalriren.Core;
using Jalriren.Proxy;
using Jalriren.VO;

namespace Jalriren.SceneController
{
    public class PlayTutorialStorySceneController : SceneControllerBase
    {
        public PlayTutorialStorySceneController(): base()
        {
        }

        public override string sceneName { get { return "PlayTutorialStory"; } }

        public override string bgmName
        {
            get
            {
                return bgmNone;
            }
        }

        public static void Load(int storyCode, Action callback)
        {
            SceneLoader.Instance.LoadSceneAsync("PlayTutorialStory", (c) => {
                // The as-cast gives null unless the loaded scene's controller is this type, and
                // Init would then fail.
                var scene = c as PlayTutorialStorySceneController;
                scene.Init(storyCode, callback);
            });
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(int storyCode, Action callback = null)
        {
            App.proxy.storyProxy.LoadList (null);
            App.proxy.storyProxy.StoryScenes (storyCode, (StoryVO storyVO)=>{
                StoryManager.Instance.storyPlay (storyVO, callback);
            });
        }
    }
}
