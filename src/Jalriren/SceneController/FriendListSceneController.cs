/*
 * Scene controller for the friend list. Load first fetches the friend list through the proxy and
 * then loads the scene. The first load callback registers each friend's face icon path, and the
 * second fills the counts, attaches each friend's icon texture and long-tap action, and passes the
 * list to the scroll view. Removing a friend refetches the list and rebuilds the view. _disposeFlg
 * lets a trip to a unit detail scene leave this controller undisposed.
 */
using Jalriren.SceneController;
using Jalriren.VO;
using Jalriren.Battle.UI;
using Scenes.FriendMenu.FriendList;
using System.Collections.Generic;
using UnityEngine;
using Scenes.FriendMenu;
using Jalriren.UI;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using UnityEngine.UI;
using System;
using Jalriren;

namespace Jalriren.SceneController {
	public class FriendListSceneController : SceneControllerBase {

		public Text friendNum;
		public Text friendMaxNum;
		public FriendListScrollView scrollView;
		public SortButton sortButton;

		/// <summary>
		/// True by default. It is cleared before a support unit detail scene opens so that
		/// OnQuitCompleteLocal skips base.Dispose, and it is set again when the friend list scene
		/// is loaded back.
		/// </summary>
		bool _disposeFlg = true;

		public override string sceneName {
			get { return "FriendList"; }
		}

		public override string explainText {
			get { return string.Empty; }
		}

		public static void Load () {

			App.proxy.friendProxy.FriendList (LoadScene, null);
		}

		private static void LoadScene (List<FriendVO> friendVOList) {
			App.sceneLoader.LoadSceneAsync ("FriendList", delegate (SceneControllerBase c) {
				FriendListSceneController scene = c as FriendListSceneController;
				scene.BuildAssetNameList (friendVOList);
			}, delegate (SceneControllerBase c) {
				FriendListSceneController scene = c as FriendListSceneController;
				scene.Initialize (friendVOList);
			}, true);
		}

		protected override void Awake () {

			base.Awake ();

			onReturnButtonClickDefault = FriendMenuSceneController.Load;
		}

		public void Initialize (List<FriendVO> friendVOList) {
			this.friendNum.text = friendVOList.Count.ToString ();
			this.friendMaxNum.text = "/" + App.core.playerVO.friend_max_num;
			// An empty list opens a modal that returns to the friend menu, but the code below
			// still runs and the scroll view is set up with zero rows.
			if (friendVOList.Count == 0) {
				this.ShowEmpty ();
			}

			friendNum.text = friendVOList.Count.ToString ();
			friendMaxNum.text = "/" + App.core.playerVO.friend_max_num;

			foreach (FriendVO vo in friendVOList) {
				vo.friend_face_icon = this.GetSupportUnitTexture (vo.friend_unit_vo);
				// Copied into a local on each iteration so that each long-tap delegate loads its
				// own friend's unit.
				int friendUnitId = vo.friend_unit_vo.id;
				vo.loadSupportUnitDetailScene = delegate() {
					App.proxy.unitProxy.LoadOthersSelf (friendUnitId, LoadSupportUnitDetailSceneController);
				};
			}

			// The sort button receives the list along with scrollView.Init as a callback, and the
			// list it returns is shown at once.
			var vos = sortButton.Init (friendVOList, scrollView.Init);
			scrollView.Init( vos );
		}

		private void ShowEmpty () {
			ConfirmWindow c = ConfirmWindow.Build (string.Empty, "現在フレンドがいません。", FriendMenuSceneController.Load, "閉じる");
			WindowManager.OpenWithModal (c, true);
		}

		public void OnClickRemoveButton (int friend_id) {
			App.proxy.friendProxy.Remove (friend_id,
				delegate() {
					WindowManager.OpenWithModal (ConfirmWindow.Build (string.Empty, "フレンドを解除しました", this.LoadFriend, "閉じる"), true);
				}, null);
		}

		public void BuildAssetNameList (List<FriendVO> friendVOList) {
			foreach (FriendVO vo in friendVOList) {
				this.loadAssetBundleNameList.Add (vo.friend_unit_vo.face_icon_image_path);
			}
		}

		protected override void OnQuitCompleteLocal () {
			if (_disposeFlg) base.Dispose ();
		}

		public void OnClickFriendMenuButton () {
			FriendMenuSceneController.Load ();
		}

		/// <summary>
		/// Runs after a removal: it refetches the list, rebuilds the view and reruns the
		/// before-enter hook.
		/// </summary>
		private void LoadFriend () {
			App.proxy.friendProxy.FriendList (delegate(List<FriendVO> friendVOList) {
				this.Initialize (friendVOList);
				CallOnBeforeEnter ();
			}, null);
		}

		private Texture2D GetSupportUnitTexture (UnitVO unitVO) {
			UnityEngine.Object o;
			// The lookup key is the same face icon path that BuildAssetNameList registered; a
			// missing entry gives a null texture.
			if (assetBundleNameToAssetMap.TryGetValue (unitVO.face_icon_image_path, out o)) {
				return (Texture2D)o;
			}
			return null;
		}

		private void LoadSupportUnitDetailSceneController (UnitVO unitVO) {

			if (App.core.playerVO.is_tutorial) {
				return;
			}

			_disposeFlg = false;
			// Empties the registered names before leaving for the unit detail scene.
			loadAssetBundleNameList.Clear ();
			UnitDetailSceneController.Load (unitVO, new List<UnitVO> (), delegate() {
				SceneLoader.Instance.LoadSceneAsync ("FriendList", delegate(SceneControllerBase c) {
					_disposeFlg = true;
				});
			}, true);

		}
	}
}
