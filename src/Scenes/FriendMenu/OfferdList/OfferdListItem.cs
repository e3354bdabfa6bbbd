/*
 * Table cell for one friend request. UpdateContent writes the sender's name, last login, rank,
 * comment and support unit icon, and keeps the request for the tap handlers. A tap opens the
 * detail window for that request. A long tap runs the request's loadSupportUnitDetailScene action,
 * which the list scene sets to open the sender's unit detail.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.SceneController;

using Scenes.FriendMenu.FriendList;

namespace Scenes.FriendMenu.OfferdList
{
		public class OfferdListItem : TableViewCell<FriendOfferdVO>
		{
				public Text userName;
				public Text lastLogin;
				public Text rank;
				public Text unitLevel;
				public Text comment;
				public GameObject friendDetailPrefab;
				public UnitInfoGameObject supportUnit;

				public OfferdListSceneController scene;

				FriendOfferdVO _itemData;

				void Start ()
				{
						GetComponent<Button> ().onClick.AddListener (OnClick);
						GetComponent<LongTap> ().onLongTap += OnLongTap;
				}

				public override void UpdateContent (FriendOfferdVO itemData)
				{
						_itemData = itemData;
						userName.text = itemData.from_player_vo.name;
						lastLogin.text = itemData.from_player_vo.last_login;
						rank.text = itemData.from_player_vo.rank.ToString ();
						comment.text = itemData.from_player_vo.emotionVO.emotion_comment;
						supportUnit.SetData (itemData.from_player_unit_vo, itemData.from_player_face_icon);
				}

				void OnClick ()
				{
						var dialog = OfferdFriendDetail.Build (friendDetailPrefab, scene, _itemData);
						WindowManager.OpenWithModal (dialog, true);
				}

				void OnLongTap ()
				{				
						// The action is null unless the scene's Initialize assigned it; in that
						// case the long tap does nothing.
						if (_itemData.loadSupportUnitDetailScene != null) {
								_itemData.loadSupportUnitDetailScene ();
						}
				}
		}
}
