/*
 * Lists incoming friend requests and lets the player accept or reject them. Load fetches the
 * requests with the current and maximum friend counts. LoadScene queues each sender's face icon
 * path before the scene loads and calls Initialize afterward, which gives every request its icon
 * texture and a long-tap action and fills the scroll view. After an answer, closing the
 * confirmation re-fetches the list in place. _disposeFlg keeps resources alive while a unit detail
 * scene opened from here is showing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Jalriren.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SceneController;
using Scenes.FriendMenu;
using Scenes.FriendMenu.OfferdList;

namespace Jalriren.SceneController
{
		public class OfferdListSceneController : SceneControllerBase
		{
				public override string sceneName { get { return "OfferdList"; } }
				public override string explainText { get { return string.Empty; } }
				bool _disposeFlg = true;

				protected override void Awake ()
				{
						base.Awake ();
						onReturnButtonClickDefault = FriendMenuSceneController.Load;
				}

				public static void Load ()
				{
						App.proxy.friendProxy.OfferdList ((friendOfferedVOList, friendCount, friendMaxCount) => {
								LoadScene (friendOfferedVOList, friendCount, friendMaxCount);
						}, null);
				}

				static void LoadScene (List<FriendOfferdVO> friendOfferdVOList, int friendCount, int friendMaxCount)
				{
						SceneLoader.Instance.LoadSceneAsync ("OfferdList", (c) => {

								var scene = c as OfferdListSceneController;
								scene.BuildAssetNameList (friendOfferdVOList);

						}, (c) => {

								var scene = c as OfferdListSceneController;
								scene.Initialize (friendOfferdVOList, friendCount, friendMaxCount);
						}, true);
				}

				public Text friendNum;
				public OfferdListScrollView scrollView;
				public SortButton sortButton;

				[SerializeField]
				Text _currentNum;

				[SerializeField]
				Text _maxNum;

				public void Initialize (List<FriendOfferdVO> friendOfferdVOList, int friendCount, int friendMaxCount)
				{
						// フレンド申請があるかどうか
						int itemCount = friendOfferdVOList.Count;
						friendNum.text = itemCount.ToString ();
						// With no requests, a modal window appears whose close action returns to
						// the friend menu; the rest of the method still runs on the empty list, so
						// the counts are filled in.
						if (itemCount == 0) {
								ShowEmpty ();
						}

						foreach (var vo in friendOfferdVOList) {
								var unitId = vo.from_player_unit_vo.id;						
								vo.from_player_face_icon = GetSupportUnitTexture (vo.from_player_unit_vo);
								vo.loadSupportUnitDetailScene = () => {

										App.proxy.unitProxy.LoadOthersSelf (
												unitId,
												(otherUnitVO) => {
														LoadSupportUnitDetailSceneController (otherUnitVO);
												}
										);
							
								};
						}
		
						scrollView.Init (friendOfferdVOList);
						_currentNum.text = friendCount.ToString ();
						// For example, friendCount 12 and friendMaxCount 50 display "12" and
						// "/50".
						_maxNum.text = "/" + friendMaxCount;
				}

				public void ShowEmpty ()
				{
						var dialog = ConfirmWindow.Build (string.Empty, "フレンド申請はありません", FriendMenuSceneController.Load, "閉じる");
						WindowManager.OpenWithModal (dialog, true);
				}

				public void BuildAssetNameList (List<FriendOfferdVO> friendOfferdVOList)
				{
						foreach (var vo in friendOfferdVOList) {
								loadAssetBundleNameList.Add (vo.from_player_unit_vo.face_icon_image_path);
						}
				}

				public void OnClickOfferdAnswerButton (int offerdId, int answerType)
				{
						App.proxy.friendProxy.AnswerOffer (offerdId, answerType, () => {
								string text = string.Empty;
								// Answer type 0 shows the approval message and 1 the rejection
								// message; any other value leaves the text empty.
								switch (answerType) {
								case 0:
										text = "フレンド申請を許可しました";
										break;
								case 1:
										text = "フレンド申請を拒否しました";
										break;
								}
								WindowManager.OpenWithModal (
										ConfirmWindow.Build (
												"確認",
												text,
												LoadOffer, "閉じる"), true);
						}, null);
				}

				protected override void OnQuitCompleteLocal ()
				{
						if (_disposeFlg) {
								base.Dispose ();
						}
				}

				/// <summary>
				/// Rebuilds the list inside the current scene without reloading bundles, so a
				/// sender whose icon was not in the first load gets a null icon from
				/// GetSupportUnitTexture.
				/// </summary>
				void LoadOffer ()
				{
						App.proxy.friendProxy.OfferdList ((friendOfferdVOList, friendCount, friendMaxCount) => {
								Initialize (friendOfferdVOList, friendCount, friendMaxCount);
								CallOnBeforeEnter ();
						}, null);
				}

				Texture2D GetSupportUnitTexture (UnitVO unitVO)
				{
						UnityEngine.Object tex;
						// A missing path gives null instead of an exception, so the item is still
						// created without a face icon.
						return assetBundleNameToAssetMap.TryGetValue (unitVO.face_icon_image_path, out tex) 
								? (Texture2D)tex 
								: null;
				}
				
				void LoadSupportUnitDetailSceneController (UnitVO unitVO)
				{
						// During the tutorial the long tap does nothing.
						if (App.core.playerVO.is_tutorial) {
								return;
						}
						
						// Clearing _disposeFlg makes OnQuitCompleteLocal skip Dispose when this
						// scene is left for the unit detail scene. The return callback reloads
						// OfferdList and sets this instance's flag back to true once loading
						// reports back.
						_disposeFlg = false;
						loadAssetBundleNameList.Clear ();
						UnitDetailSceneController.Load (
								unitVO, new List<UnitVO> () {
								},
								() => {
										SceneLoader.Instance.LoadSceneAsync ("OfferdList", (c) => {
												_disposeFlg = true;
										});
								}, true);
				}
		}
}
