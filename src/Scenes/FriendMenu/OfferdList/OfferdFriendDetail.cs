/*
 * Modal detail window for one friend request, showing the sender's profile and support unit with
 * accept, reject and close buttons. Build instantiates the prefab and calls Init, which fills the
 * fields from the request. Init also wires accept and reject to close the window and pass the
 * offer id to the list scene's answer handler with answer type 0 or 1. Disposing also destroys the
 * window's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

using Jalriren.SceneController;
using Jalriren.VO;
using Jalriren.UI;

using Scenes.FriendMenu.FriendList;

namespace Scenes.FriendMenu.OfferdList
{
		public class OfferdFriendDetail : WindowBase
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

				public Button yesButton;
				public Button noButton;
				public Button closeButton;

				protected override void Awake ()
				{
						base.Awake ();
						// Closing this way sends no answer; the request stays pending in the list.
						closeButton.onClick.AddListener (AnimationClose);
				}

				public static OfferdFriendDetail Build (GameObject prefab, OfferdListSceneController scene, FriendOfferdVO vo)
				{
						var ret = Instantiate (prefab).GetComponent<OfferdFriendDetail> ();
						ret.Init (scene, vo);
						return ret;
				}

				public void Init (OfferdListSceneController scene, FriendOfferdVO vo)
				{
						SetPlayerInfo (vo.from_player_vo);
						SetUnitInfo (vo.from_player_unit_vo, vo.from_player_face_icon);

						yesButton.onClick.AddListener (() => {

								// The window closes before the answer is sent, and the
								// confirmation that follows comes from the scene.
								AnimationClose ();
								scene.OnClickOfferdAnswerButton (vo.offer_id, 0);
						});

						noButton.onClick.AddListener (() => {

								AnimationClose ();
								scene.OnClickOfferdAnswerButton (vo.offer_id, 1);
						});
				}

				void SetPlayerInfo (PlayerVO playerVO)
				{
						userName.text = playerVO.name;
						friendID.text = playerVO.display_id.ToString ();
						rank.text = playerVO.rank.ToString ();
						lastLogin.text = playerVO.last_login;

				}

				void SetUnitInfo (UnitVO unitVO, Texture2D face_icon)
				{
						kindIcon.SetJobKindIcon (unitVO);
						supportUnit.SetData (unitVO, face_icon);
	
						playerName.text = unitVO.job_name;
						hp.text = unitVO.max_hp.ToString ();
						mp.text = unitVO.max_mp.ToString ();
				}

				protected override void Dispose ()
				{
						base.Dispose ();
						Destroy (gameObject);
				}
		}
}
