/*
 * Modal window that shows one friend's player and support unit details. Build instantiates the
 * prefab and calls Init, which fills the fields and wires the delete and send buttons; the close
 * button is wired in Awake. Deleting asks for confirmation first. It then closes this window and
 * asks the friend list scene to remove the friend, which refetches and redraws the list.
 */
using Jalriren.SceneController;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.Core.AssetBundle;

namespace Scenes.FriendMenu.FriendList
{
	public class FriendDetail : WindowBase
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

		public Button sendButton;
		public Button deleteButton;
		public Button closeButton;

		protected override void Awake ()
		{
			base.Awake ();
			this.closeButton.onClick.AddListener (this.AnimationClose);
		}

		public static FriendDetail Build (GameObject prefab, FriendListSceneController scene, FriendVO vo)
		{
			FriendDetail detail = GameObject.Instantiate (prefab).GetComponent<FriendDetail> ();
			detail.Init (scene, vo);
			return detail;	
		}

		public void Init (FriendListSceneController scene, FriendVO vo)
		{
			SetPlayerInfo (vo.friend_player_vo);
			SetUnitInfo (vo.friend_unit_vo, vo.friend_face_icon);

			// The yes/no window shows a warning frame. Only the yes answer closes this window and
			// triggers the removal.
			this.deleteButton.onClick.AddListener (delegate() {
				string text = vo.friend_player_vo.name + "とのフレンド解除を実行しますか？";
				string title = "フレンドの解除";
				YesNoWindow sw = YesNoWindow.Build (title, text, delegate() {
					this.AnimationClose();
					scene.OnClickRemoveButton (vo.friend_id);
				}, null, "はい", "いいえ", true);
				sw.EnableWarningFrame();
				WindowManager.OpenWithModal (sw, true);
			});

			// Opens mail sending for this friend, then closes the detail window.
			this.sendButton.onClick.AddListener(() => {
				InBoxMailSendSceneController.LoadFromFriendList(vo);
				this.AnimationClose();
			});
		}

		private void SetPlayerInfo (PlayerVO playerVO)
		{
			this.userName.text = playerVO.name;
			this.friendID.text = playerVO.display_id.ToString();
			this.rank.text = playerVO.rank.ToString();
			this.lastLogin.text = playerVO.last_login;
		}

		private void SetUnitInfo (UnitVO unitVO, Texture2D face_icon)
		{
			kindIcon.SetJobKindIcon(unitVO);
			supportUnit.SetData(unitVO, face_icon);
			this.playerName.text = unitVO.job_name;
			this.hp.text = unitVO.max_hp.ToString();
			this.mp.text = unitVO.max_mp.ToString();
		}

		protected override void Dispose ()
		{
			base.Dispose ();
			// Closing ends with the game object destroyed, so each Build creates a fresh instance.
			Destroy (this.gameObject);
		}
	}
}
