/*
 * Shows another player's profile and support unit found by search, with a button to send them a
 * friend request. Load gives the scene loader two callbacks. The first adds the unit's face icon
 * path to the asset bundle list. The second runs Initialize after loading, so SetBaseUnit can then
 * read that icon's texture from assetBundleNameToAssetMap. Awake caches the text fields and the
 * support unit object that Initialize writes to, and the return button goes back to the search
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.SceneController;

namespace Jalriren.SceneController
{
		public class FriendSearchResultSceneController : SceneControllerBase
		{
				public override string sceneName { get { return "FriendSearchResult"; } }
				public override string explainText { get { return string.Empty; } }

				PlayerVO _otherPlayerVO;
				UnitVO _otherUnitVO;
				GameObject _supportUnit;
				Text _userNameText;
				Text _lastLoginText;
				Text _jobLevelTotalText;
				Text _unitLevelTotalText;

				public static void Load (PlayerVO playerVO, UnitVO unitVO)
				{
						SceneLoader.Instance.LoadSceneAsync ("FriendSearchResult", (SceneControllerBase c) =>
						{
								var scene = c as FriendSearchResultSceneController;
								// This must run before the bundles load, because SetBaseUnit later
								// looks up the texture under the same face_icon_image_path key.
								scene.BuildLoadAsseBundleNameList (unitVO);
						}, (SceneControllerBase c) => {

								var scene = c as FriendSearchResultSceneController;
								scene.Initialize (playerVO, unitVO);

						}, true);
				}

				protected override void Awake ()
				{
						base.Awake ();

						_supportUnit = transform.FindDeep ("SupportUnit", false);
						_userNameText = gameObject.FindDeep ("UserNameText", true).GetComponent<UnityEngine.UI.Text> ();
						_lastLoginText = gameObject.FindDeep ("LastLoginText", true).GetComponent<UnityEngine.UI.Text> ();
						_jobLevelTotalText = gameObject.FindDeep ("JobLevelTotalText", true).GetComponent<UnityEngine.UI.Text> ();
						_unitLevelTotalText = gameObject.FindDeep ("UnitLvText", true).GetComponent<UnityEngine.UI.Text> ();

						onReturnButtonClickDefault = () => {

								SceneLoader.Instance.LoadSceneAsync ("FriendSearch");
						};
				}

				public void Initialize (PlayerVO playerVO, UnitVO unitVO)
				{
						_otherPlayerVO = playerVO;
						_otherUnitVO = unitVO;

						_userNameText.text = _otherPlayerVO.name;
						_lastLoginText.text = _otherPlayerVO.last_login;
						_jobLevelTotalText.text = _otherPlayerVO.job_level_total.ToString ();
						// This shows the unit's job_level with a prefix, so 12 becomes "Lv 12",
						// while the player's total level above is shown as a bare number.
						_unitLevelTotalText.text = "Lv " + _otherUnitVO.job_level.ToString ();

						SetBaseUnit ();
				}

				public void OnClickOfferdButton ()
				{
						// Sends the request for the displayed player's id; on success it only
						// opens a confirmation window, and the scene stays where it is.
						App.proxy.friendProxy.SendOffer (_otherPlayerVO.id, () => {
								WindowManager.OpenWithModal (
										ConfirmWindow.Build (
												"確認",
												"フレンド申請を行いました",
												null, "閉じる"), true);
						}, null);
				}

				public void BuildLoadAsseBundleNameList (UnitVO unitVO)
				{
						loadAssetBundleNameList.Add (unitVO.face_icon_image_path);
				}

				protected override void OnQuitCompleteLocal ()
				{
						Dispose ();
				}

				public override void Dispose ()
				{
						base.Dispose ();					
				}

				void SetBaseUnit ()
				{
						_supportUnit.GetComponent<UnitInfoGameObject> ().SetData (_otherUnitVO, (Texture2D)assetBundleNameToAssetMap [_otherUnitVO.face_icon_image_path]);
				}
		}
}
