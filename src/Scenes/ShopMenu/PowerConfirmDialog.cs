/*
 * Modal confirmation window built from a prefab. Build instantiates it, fills the title and
 * message, and wires the close button to run the optional onClose callback before the closing
 * animation. Dispose destroys the window's GameObject after the base disposal.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Scenes.ShopMenu
{
	public class PowerConfirmDialog : Jalriren.SceneController.WindowBase
	{
		public Button closeButton;
		public Text title;
		public Text message;

		public override WindowType windowType {
			get {
				return Jalriren.SceneController.WindowBase.WindowType.Confirm;
			}
		}

		public static PowerConfirmDialog Build (GameObject prefab, string titleStr, string mainStr, UnityAction onClose)
		{
			PowerConfirmDialog dlg = Instantiate (prefab).GetComponent<PowerConfirmDialog> ();
			dlg.title.text = titleStr;
			dlg.message.text = mainStr;
			dlg.closeButton.onClick.AddListener (() => {
				if (onClose != null) {
					onClose ();
				}
				dlg.AnimationClose ();
			});
			return dlg;
		}

		protected override void Dispose ()
		{
			base.Dispose ();
			Destroy(this.gameObject);
		}
	}
}
