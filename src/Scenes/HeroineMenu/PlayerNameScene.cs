/*
 * Lets the player rename themselves. The decide button sends the typed name through
 * playerProxy.UpdateName. On success it opens a confirmation that gives HeroineMenuScene.Load to
 * ConfirmWindow.Build, and the return button also reloads the heroine menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.SceneController;

namespace Scenes.HeroineMenu
{
    public class PlayerNameScene : SceneControllerBase
    {
        public Button decideButton;

        public InputField playerName;

        override public string sceneName {
            get {
                return "PlayerName";
            }
        }

        override protected void Awake()
        {
            base.Awake();
            onReturnButtonClickDefault = () => Jalriren.SceneController.HeroineMenuScene.Load();
            decideButton.onClick.AddListener(OnClickDecideButton);
        }

        public void onEndEdit()
        {
        }

        private void OnClickDecideButton()
        {
            App.proxy.playerProxy.UpdateName(playerName.text, () => {
                // The message shows App.core.playerVO.name rather than the typed text.
                var confimWindow = ConfirmWindow.Build("確認", "名前を " + App.core.playerVO.name + "\nに変更しました。", HeroineMenuScene.Load);
                WindowManager.OpenWithModal(confimWindow);
            });
        }
    }
}
