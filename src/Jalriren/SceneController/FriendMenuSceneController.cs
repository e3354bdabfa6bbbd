/*
 * Shows the friend menu hub: Load first asks the player proxy for new-arrival data, then loads the
 * scene and passes that data to Initialize, which shows or hides an exclamation badge. The buttons
 * lead to the friend list, the incoming request list and the search scene, and the return button
 * goes to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SceneController;

namespace Jalriren.SceneController
{
		public class FriendMenuSceneController : SceneControllerBase
		{
				public override string sceneName { get { return "FriendMenu"; } }
				public override string explainText { get { return string.Empty; } }

				[SerializeField]
				private GameObject _exclamationIconGO;

				public static void Load ()
				{
						App.proxy.playerProxy.NewArrival ((newArrivalVO) => {
							SceneLoader.Instance.LoadSceneAsync ("FriendMenu", (controller) => {
									var scene = controller as FriendMenuSceneController;
									scene.Initialize (newArrivalVO);
							});
						});
				}

				protected override void Awake ()
				{
						base.Awake ();

						onReturnButtonClickDefault = () => {
								MainMenuSceneController.Load (null);
						};
				}

				public void Initialize (NewArrivalVO newArrivalVO)
				{
						// The badge appears only when at least one friend request is pending; a
						// count of 0 or less hides it, so a badge left from an earlier visit is
						// cleared.
						if (newArrivalVO.friend_offerd_count > 0) {
								_exclamationIconGO.SetActive (true);
						} else {
								_exclamationIconGO.SetActive (false);
						}
				}

				public void OnClickFriendListButton ()
				{
						FriendListSceneController.Load ();
				}

				public void OnClickOfferdListButton ()
				{
						OfferdListSceneController.Load ();
				}

				public void OnClickFriendSerchButton ()
				{
						SceneLoader.Instance.LoadSceneAsync ("FriendSearch");
				}
		}
}
