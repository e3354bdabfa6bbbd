/*
 * Terms-of-use window: the terms button opens the terms page in the web view, and agree closes the
 * window and runs onClickAgree. Disagree only closes it.
 */
using System;
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.SceneController
{
	public class TermsWindow : WindowBase {

		public Action onClickAgree;

		public TermsWindow(){}

		public void OnClickTermsButton()
		{
			Jalriren.Core.App.webView.Show(ServerConfig.Instance.siteHost + "/terms", "利用規約");
		}

		public void OnClickAgreeButton()
		{
			AnimationClose ();
			this.onClickAgree ();
		}

		public void OnClickDisagreeButton()
		{
			AnimationClose ();
		}

		protected override void Dispose()
		{
			this.onClickAgree = null;

			base.Dispose ();

			GameObject.Destroy(this.gameObject);
		}
	}
}
