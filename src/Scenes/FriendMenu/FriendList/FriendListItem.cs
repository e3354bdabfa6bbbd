/*
 * One row of the friend list table. UpdateContent fills the row from a FriendVO and keeps that
 * item. The tap and long-tap handlers wired in Start then act on the friend the row currently
 * shows: a tap opens a FriendDetail window, and a long tap runs the friend's unit-detail loader.
 */
using Jalriren.VO;
using Jalriren.UI;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core.AssetBundle;
using Jalriren.Core;

using Jalriren.SceneController;
using Scenes.FriendMenu;
using Scenes.FriendMenu.FriendList;

namespace Scenes.FriendMenu.FriendList
{
	[RequireComponent (typeof(Button))]
	public class FriendListItem : TableViewCell<FriendVO>
	{

		public Text userName;
		public Text lastLogin;
		public Text rank;
		public Text unitLevel;
		public Text comment;

		public UnitInfoGameObject supportUnit;
		public FriendListSceneController scene;
		public GameObject friendDetailPrefab;

		private FriendVO _itemData;

		private void Start ()
		{
			this.GetComponent<Button>().onClick.AddListener(OnClick);
			this.GetComponent<LongTap> ().onLongTap = OnLongTap;

		}

		public override void UpdateContent (FriendVO itemData)
		{
			this._itemData = itemData;
			this.userName.text = itemData.friend_player_vo.name;
			this.lastLogin.text = itemData.friend_player_vo.last_login;
			this.rank.text = itemData.friend_player_vo.rank.ToString ();
			this.comment.text = itemData.friend_player_vo.emotionVO.emotion_comment;
			// The face icon is the texture attached when the list was initialised, and it may be
			// null.
			this.supportUnit.SetData (itemData.friend_unit_vo, itemData.friend_face_icon);
		}

		private void OnClick()
		{
			FriendDetail friend = FriendDetail.Build (this.friendDetailPrefab, this.scene, this._itemData);
			WindowManager.OpenWithModal (friend, true);
		}

		private void OnLongTap ()
		{
			// FriendListSceneController.Initialize sets this loader; when it is unset, a long tap
			// does nothing.
			if (this._itemData.loadSupportUnitDetailScene == null) return;
			this._itemData.loadSupportUnitDetailScene.Invoke ();
		}
	}
}
