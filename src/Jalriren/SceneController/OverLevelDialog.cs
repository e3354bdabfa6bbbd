/*
 * A dialog that holds one optional callback; pressing the evolve button starts the close animation
 * and then calls it, and Dispose destroys the dialog's object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class OverLevelDialog : WindowBase
	{
		Action _onClickEvolveButtoncallback;

		protected override void Awake()
		{
			base.Awake();
		}

		public void Initialize(Action onClickEvolveButtoncallback)
		{
			_onClickEvolveButtoncallback = onClickEvolveButtoncallback;
		}

		public void OnClickEvolveButton ()
		{
			AnimationClose();
			// Without a callback from Initialize, the button only closes the dialog.
			if (_onClickEvolveButtoncallback != null)
				_onClickEvolveButtoncallback();
		}

		protected override void Dispose ()
		{
			base.Dispose();
			Destroy(gameObject);
		}
	}
}
