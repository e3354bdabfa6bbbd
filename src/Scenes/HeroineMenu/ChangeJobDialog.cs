/*
 * Confirmation dialog for changing the unit's job, showing the current and target job's name,
 * level and kind icon. On yes, it asks the unit proxy to change to the target job kind and closes
 * itself. When the reply arrives it opens a result dialog, whose close action then shows the
 * reply's message, if any, in a further window. No only closes the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Jalriren.SceneController;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.UI;
using LitJson;

namespace Scenes.HeroineMenu
{
		public class ChangeJobDialog : WindowBase
		{
				public Text fromLevel;
				public JobKindIcon fromIcon;
				public Text fromName;

				public Text toLevel;
				public JobKindIcon toIcon;
				public Text toName;

				public Button yesButton;
				public Button noButton;

				public GameObject resultDialogPrefab;

				protected override void Awake ()
				{
						base.Awake ();
						noButton.onClick.AddListener (AnimationClose);
				}

				public static ChangeJobDialog Build (GameObject prefab, UnitVO unitVO, JobMasterVO jobVO, Texture2D faceScene, Action callback = null)
				{
						var ret = Instantiate (prefab).GetComponent<ChangeJobDialog> ();
						ret.Init (unitVO, jobVO, faceScene, callback);
						return ret;
				}

				public void Init (UnitVO unitVO, JobMasterVO jobVO, Texture2D faceScene, Action callback = null)
				{
						fromName.text = unitVO.job_name;
						fromLevel.text = "Lv." + unitVO.job_level;
						fromIcon.SetJobKindIcon (unitVO);

						toName.text = jobVO.name;
						toIcon.SetJobKindIconFromJobKind (jobVO.kind);
						toLevel.text = "Lv." + jobVO.lv;

						yesButton.onClick.AddListener (() => {

								App.proxy.unitProxy.JobChange (jobVO.kind, (json) => {
										// callback goes on to the result dialog, where it decides
										// what that dialog's confirm button loads.
										OnChangeJob (jobVO, faceScene, () => {
												// The message window opens only if the reply has a
												// "message" key with non-empty text; when the key is
												// missing, && stops before the cast is reached.
												if (json.Keys.Contains ("message") &&
														(string)json ["message"] != string.Empty) {
														WindowManager.OpenWithModal (
												ConfirmWindow.Build (
														"状態の復元",
														(string)json ["message"],
														null,
														"閉じる"), true);
												}
										}, callback);

								});

								// アニメーションクローズ
								AnimationClose ();
						});
				}

				void OnChangeJob (JobMasterVO jobVO, Texture2D faceScene, Action onClose, Action callback)
				{
						WindowManager.OpenWithModal (
								ChangeJobResultDialog.Build (resultDialogPrefab, jobVO, faceScene, onClose, callback), true);
				}

				protected override void Dispose ()
				{
						base.Dispose ();
						Destroy (gameObject);
				}
		}
}
