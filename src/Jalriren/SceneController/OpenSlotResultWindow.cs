/*
 * Result popup for an attempt to open a slot; its close button plays the close animation and then
 * runs the optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Jalriren.SceneController
{
	public class OpenSlotResultWindow : WindowBase
	{
		[SerializeField]
		private Button _closeButton;

		public void Initialize(Action onClickCloseButtonCallBack)
		{
			_closeButton.onClick.AddListener(() =>
				{
					AnimationClose();
					if(onClickCloseButtonCallBack != null)
						onClickCloseButtonCallBack();
				});
		}

		protected override void Dispose ()
		{
			base.Dispose ();
			Destroy(gameObject);
		}
	}
}
