/*
 * Shows a single-button message window. Build instantiates the prefab, fills the title, body and
 * button label, and attaches the click callback. Awake wires the button so that a click while the
 * window is open runs the callback and then starts the closing animation. Dispose then clears the
 * callback and destroys the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class ConfirmWindow : WindowBase
	{
		private Button _confirmButton;
		private Text _confirmButtonLabel;
		/// <summary>
		/// Starts as an empty delegate so Build can add to it with += even when no callback is
		/// passed; Dispose restores that empty state.
		/// </summary>
		protected Action onConfirmClick = () => { };

		public override WindowType windowType {
			get {
				return WindowType.Confirm;
			}
		}

		private Button confirmButton {
			get {
				if (_confirmButton == null) {
					// Found on first access by searching the hierarchy, then cached for later
					// calls.
					_confirmButton = transform.FindDeep ("ConfirmButton", true).GetComponent<Button> ();
				}
				return _confirmButton;
			}
		}

		public string confirmButtonLabel {
			set {
				if (_confirmButtonLabel == null) {
					_confirmButtonLabel = confirmButton.FindDeep ("Text", true).GetComponent<Text> ();
				}
				_confirmButtonLabel.text = value;
			}
		}

		protected override void Awake ()
		{
			base.Awake ();

			confirmButton.onClick.AddListener (() => {

				// 他ダイアログ起動中は反応させない
				if (mode != Mode.Opened) {
					return;
				}

				if (onConfirmClick != null) {
					onConfirmClick ();
				}
				AnimationClose ();
			});
		}

		public static ConfirmWindow Build (string titleStr, string mainStr, Action onConfirmClick = null, string confirmButtonLabel = "閉じる")
		{
			ConfirmWindow confirmWindow = Instantiate (WindowManager.confirmWindowPrefab).GetComponent<ConfirmWindow> ();

			confirmWindow.titleText = titleStr;
			confirmWindow.mainText = mainStr;
			confirmWindow.confirmButtonLabel = confirmButtonLabel;
			confirmWindow.onConfirmClick += onConfirmClick;

			return confirmWindow;
		}

		public void SetTextAlignmentCenter ()
		{
			_mainText.alignment = TextAnchor.MiddleCenter;
		}

		protected override void Dispose ()
		{
			onConfirmClick = () => { };

			base.Dispose ();

			Destroy (gameObject);
		}
	}
}
