/*
 * Shows the job a unit has just changed to, with its name, kind icon, level and face picture.
 * Build calls Init and then stores onClose. The confirm listener reads onClose only when pressed,
 * so setting it after Init still takes effect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Jalriren.SceneController;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.UI;

namespace Scenes.HeroineMenu
{
		public class ChangeJobResultDialog : WindowBase
		{
				public Text level;
				public JobKindIcon icon;
				public Text jobName;
				public RawImage faceScene;
				public Button confirmButton;

				Action onClose;

				protected override void Awake ()
				{
						base.Awake ();
				}

				public static ChangeJobResultDialog Build (GameObject prefab, JobMasterVO jobVO, Texture2D faceScene, Action onClose = null, Action callback = null)
				{
						var ret = Instantiate (prefab).GetComponent<ChangeJobResultDialog> ();
						ret.Init (jobVO, faceScene, callback);
						ret.onClose = onClose;
						return ret;
				}

				public void Init (JobMasterVO jobVO, Texture2D a_faceScene, Action callback)
				{
						jobName.text = jobVO.name;
						icon.SetJobKindIconFromJobKind (jobVO.kind);
						level.text = "Lv." + jobVO.lv;
						faceScene.texture = a_faceScene;
						confirmButton.onClick.AddListener (() => {
								AnimationClose ();
								// A given callback replaces the default move to the heroine menu,
								// and onClose runs after either one.
								if (callback != null) {
										callback ();
								} else {
										HeroineMenuScene.Load ();
								}
								if (onClose != null) {
										onClose ();
								}
						});
				}

				protected override void Dispose ()
				{
						base.Dispose ();
						Destroy (gameObject);
				}
		}
}
