/*
 * Lets the player look up another player by display id. Start first fills a field with the
 * player's own display id. The search button then parses the typed id, asks the player proxy for
 * that player and their unit, clears the input and opens a result dialog built from
 * resultDialogPrefab. The return button goes to the friend menu.
 */
using UnityEngine;
using UnityEngine.UI;

using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.SceneController;
using Scenes.FriendMenu.FriendList;

namespace Jalriren.SceneController
{
		public class FriendSearchSceneController : SceneControllerBase
		{
				public override string sceneName { get { return "FriendSearch"; } }

				public override string explainText { get { return string.Empty; } }

				[SerializeField]
				private InputField _id;

				public GameObject resultDialogPrefab;
				InputField _inputDisplayIdField;

				protected override void Awake ()
				{
						base.Awake ();

						_inputDisplayIdField = GameObject.Find ("DisplayIdField").GetComponent<InputField> ();  
	
						onReturnButtonClickDefault = () => {

								SceneLoader.Instance.LoadSceneAsync ("FriendMenu");
						};
				}

				protected override void Start ()
				{
						_id.text = App.core.playerVO.display_id.ToString ();
						base.Start ();
				}

				public void OnClickSerchButton ()
				{
						// An empty field opens an error window and returns before int.Parse, which
						// would throw on empty text.
						if (string.IsNullOrEmpty (_inputDisplayIdField.text)) {
								WindowManager.OpenWithModal (ConfirmWindow.Build (
										"エラー",
										"IDが入力されていません。",
										null, "閉じる"), true);
							return;
						}

						int display_id = int.Parse (_inputDisplayIdField.text);

						App.proxy.playerProxy.LoadOtherFromDisplayId (display_id, (playerVO, unitVO) => {
								_inputDisplayIdField.text = string.Empty;
								var dialog = FriendSearchResult.Build (resultDialogPrefab, playerVO, unitVO);
								WindowManager.OpenWithModal (dialog, true);
						});
				}
		}
}
