/*
 * Controls the expedition menu scene with the worldmap music. The return button goes to the main
 * menu, and the two handlers open the solo region list or the raid room list.
 */
using UnityEngine;
using Jalriren.VO;
using Scenes.ExpeditionMenu;
using Jalriren.Core;

namespace Jalriren.SceneController
{
	/// <summary>
	/// メニュー シーンのコントローラークラス
	/// </summary>
	public class ExpeditionMenuSceneController : SceneControllerBase
	{
		public override string sceneName
		{
			get { return "ExpeditionMenu"; }
		}

		public override string bgmName
		{
			get { return "worldmap"; }
		}
			
		protected override void Awake()
		{
			base.Awake();

			// デフォルトの戻るボタンの挙動
			onReturnButtonClickDefault = () =>
				MainMenuSceneController.Load(null);
		}

		public static void Load() {
			App.sceneLoader.LoadSceneAsync("ExpeditionMenu");
		}

		public void OnClickSoloButton() {
			SoloBattleRegionListScene.Load(false, null);
		}

		public void OnClickRaidButton() {
			App.sceneLoader.LoadSceneAsync("RaidRoomList");
		}

	}

}
