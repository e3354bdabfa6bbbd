/*
 * Raid entry menu that shows a balloon prompt and lets the player branch to the recruit or the
 * join boss list. On enable it opens the private push channel and then the matching list channel.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using UnityEngine;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.UI;
using LitJson;
using UniLinq;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	/// <summary>
	/// Raid menu scene controller.
	/// </summary>
	public class RaidMenuSceneController : SceneControllerBase
	{
		public override string sceneName { get { return "RaidMenu"; } }
		public override DisplayType displayType { get { return DisplayType.Main; } }

		[SerializeField]
		BalloonMove _balloonMove;
		[SerializeField]
		Text _balloonSerif;

		protected override void Awake()
		{
			base.Awake();

			_balloonSerif.text = "他プレイヤーと協力して強力なトバリと戦えます。自ら募集しますか？それとも参加しますか？";

			// The balloon is shrunk to zero before entering and animated once entry completes.
			onBeforeEnter += delegate () {
				_balloonMove.SetLocalScaleZero();
			};

			onEnterComplete += _balloonMove.StartAnimation;

			onReturnButtonClickDefault = SchoolSceneController.Load;
		}

		override protected void OnEnable() {
			App.proxy.fayeProxy.SetConnectionErrorCallback();
			// The matching list channel is opened only after the private channel's promise
			// resolves.
			App.proxy.fayeProxy.OpenPrivateCh().Then(i => App.proxy.fayeProxy.OpenMatchingListCh());
		}

		public void OnClickRecruitButton(){
			//募集
			RecruitBossListSceneController.Load();
		}
		public void OnClickJoinButton(){
			//参加
			JoinBossListSceneController.Load();
		}

		protected override void OnQuitCompleteLocal() {
			Dispose();
		}

		public override void Dispose () {
			base.Dispose();
		}
	}
}
