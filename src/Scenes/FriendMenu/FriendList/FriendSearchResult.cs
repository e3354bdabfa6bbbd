/*
 * Modal window that shows a player found by search and lets the user send a friend offer. Build
 * instantiates the prefab and calls Init. Init fills the text fields, wires the offer button and
 * starts loading the support unit's face icon from its asset bundle. The icon starts empty and is
 * replaced when the load finishes.
 */
using Jalriren.SceneController;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using System.Collections.Generic;
using Jalriren.UI;
using Jalriren.Core.AssetBundle;
using System.Collections;

namespace Scenes.FriendMenu.FriendList
{

	public class FriendSearchResult : Jalriren.SceneController.WindowBase
	{

		public Text userName;
		public Text rank;
		public Text lastLogin;
		public Text friendID;

		public UnitInfoGameObject supportUnit;
		public JobKindIcon kindIcon;

		public Text playerName;
		public Text hp;
		public Text mp;

		public Button offerButton;
		public Button closeButton;

		protected override void Awake ()
		{
			base.Awake ();
			this.closeButton.onClick.AddListener (this.AnimationClose);
		}

		public static FriendSearchResult Build (GameObject prefab, PlayerVO playerVO, UnitVO unitVO)
		{
			FriendSearchResult result = GameObject.Instantiate (prefab).GetComponent<FriendSearchResult> ();
			result.Init (playerVO, unitVO);
			return result;
		}

		public void Init (PlayerVO playerVO, UnitVO unitVO)
		{
			SetPlayerInfo (playerVO);
			SetUnitInfo (unitVO);

			// The offer request is sent and the window closes without waiting for the reply; the
			// reply opens a confirmation window.
			this.offerButton.onClick.AddListener (() => {
				OnClickOfferdButton (playerVO);
				this.AnimationClose ();
			});

			AssetBundleVO assetBundleVO = null;
			// When no asset bundle entry exists for the icon path, the error is logged and the
			// icon stays empty.
			if (AssetBundleManager.FindVO (unitVO.face_icon_image_path, out assetBundleVO)) {
				StartCoroutine (this.SetFaceIcon (assetBundleVO, unitVO));
			} else {
				Debug.logger.LogError ("Error", "not found face icon: " + unitVO.face_icon_image_path);
			}
		}

		public void OnClickOfferdButton (PlayerVO playerVO)
		{
			App.proxy.friendProxy.SendOffer (playerVO.id, () => {
				WindowManager.OpenWithModal (ConfirmWindow.Build ("確認", "フレンド申請を行いました", null, "閉じる"), true);
			}, null);
		}

		private IEnumerator SetFaceIcon (AssetBundleVO assetBundleVO, UnitVO unitVO)
		{
			AssetBundleLoadAssetOperation op = AssetBundleManager.LoadAssetAsync (assetBundleVO); 
			yield return op;

			Texture2D tex = op.GetAsset<Texture2D> ();
			// The icon is set only when the load finished with a texture. The bundle is unloaded
			// afterwards in either case.
			if (op.IsDone () && tex != null) {
				this.supportUnit.SetData (unitVO, tex);
			}

			AssetBundleManager.UnloadAssetBundle (assetBundleVO.asset_bundle_name);

		}

		private void SetPlayerInfo (PlayerVO playerVO)
		{
			this.userName.text = playerVO.name;
			this.friendID.text = playerVO.display_id.ToString();
			this.rank.text = playerVO.rank.ToString ();
			this.lastLogin.text = playerVO.last_login;
		}

		private void SetUnitInfo (UnitVO unitVO)
		{
			kindIcon.SetJobKindIcon(unitVO);
			// The icon stays null until SetFaceIcon supplies the loaded texture.
			supportUnit.SetData (unitVO, null);
			this.playerName.text = unitVO.job_name;
			this.hp.text = unitVO.max_hp.ToString ();
			this.mp.text = unitVO.max_mp.ToString ();
		}

		protected override void Dispose ()
		{
			base.Dispose ();
			Destroy (this.gameObject);
		}
	}
}
