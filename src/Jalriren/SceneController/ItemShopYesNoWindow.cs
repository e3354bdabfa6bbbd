/*
 * Confirmation window with a title, a body, an item list and two buttons. Build fills the labels
 * and wires each button to run its callback and then close, either animated or at once. Each UI
 * part is looked up by name the first time it is needed and then cached. Dispose clears the
 * callback fields and destroys the window's object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Jalriren.SceneController {
	/// <summary>
	/// Window「YES or NO」
	/// 
	/// </summary>
	public class ItemShopYesNoWindow : WindowBase {

		#region Field

		private Text _titleLabel;
		private Button _yesButton;
		private Button _noButton;
		private Text _yesButtonLabel;
		private Text _noButtonLabel;
		private Text _itemsNameText;
		/// <summary>
		/// Set by each Build call; decides whether a button click closes with AnimationClose or
		/// with Close.
		/// </summary>
		private bool _animation = true;

		#endregion

		#region Param


		/// <summary>
		/// The buttons do not run these fields: the listeners capture the Build parameters that
		/// share their names.
		/// </summary>
		protected Action onYesClick = () => { };
		protected Action onNoClick = () => { };

		#endregion

		#region Property

		/// <summary>
		/// ウィンドウの種類
		/// </summary>
		override public WindowBase.WindowType windowType {
			get {
				return WindowType.YesNo;
			}
		}

		#region field置き換え

		/// <summary>
		/// Looked up by name on first access and then cached; the button and label properties below
		/// follow the same pattern.
		/// </summary>
		protected Text titleLabel {
			get {
				if (_titleLabel == null) {
					_titleLabel = this.FindDeep("TitleText", true).GetComponent<Text>();
				}
				return _titleLabel;
			}
		}

		protected Button yesButton {
			get {
				if (_yesButton == null) {
					_yesButton = this.FindDeep("YesButton", true).GetComponent<Button>();
				}
				return _yesButton;
			}
		}

		protected Button noButton {
			get {
				if (_noButton == null) {
					_noButton = this.FindDeep("NoButton", true).GetComponent<Button>();
				}
				return _noButton;
			}
		}

		/// <summary>
		/// Set-only: writes the label text, finding the label inside the yes button on first use.
		/// </summary>
		public string yesButtonLabel {
			set {
				if (_yesButtonLabel == null) {
					_yesButtonLabel = yesButton.FindDeep("Text", true).GetComponent<Text>();
				}
				_yesButtonLabel.text = value;
			}
		}

		public string noButtonLabel {
			set {
				if (_noButtonLabel == null) {
					_noButtonLabel = noButton.FindDeep("Text", true).GetComponent<Text>();
				}
				_noButtonLabel.text = value;
			}
		}

		public string itemsNameText {
			set {
				if (_itemsNameText == null) {
					_itemsNameText = this.FindDeep("ItemsNameText", true).GetComponent<Text>();
				}
				_itemsNameText.text = value;
			}
		}

		#endregion

		#endregion

		#region ライフサイクル

		/// <summary>
		/// 初期化
		/// </summary>
		override protected void Awake() {
			base.Awake();
		}

		public void Build(
			string titleStr, string mainStr, string itemsNameStr,
			Action onYesClick,
			Action onNoClick = null,
			string yesButtonLabel = "はい",
			string noButtonLabel = "いいえ",
			bool animation = true) {

			titleText = titleStr;
			mainText = mainStr;
			itemsNameText = itemsNameStr;
			this.yesButtonLabel = yesButtonLabel;
			this.noButtonLabel = noButtonLabel;

			_animation = animation;

			// Each Build call adds another listener rather than replacing one, so a window is
			// meant to be built once.
			yesButton.onClick.AddListener(() => {
				// Clicks that arrive while mode is not Opened do nothing, so a callback runs only
				// on a fully opened window.
				if (mode != WindowBase.Mode.Opened) { return; }

				// A null callback is skipped, so onNoClick may be omitted and the window still
				// closes.
				if (onYesClick != null) {
					onYesClick();
				}
				if (_animation) {
					AnimationClose();
				} else {
					Close();
				}
			});

			noButton.onClick.AddListener(() => {
				if (mode != WindowBase.Mode.Opened) { return; }

				if (onNoClick != null) {
					onNoClick();
				}
				if (_animation) {
					AnimationClose();
				} else {
					Close();
				}
			});

		}


		/// <summary>
		/// 警告ウインドウにする
		/// </summary>
		public void EnableWarningFrame() {
			// Tints the window background pink and the title red.
			GetComponent<Image>().color = new Color(1.0f, 0.5f, 0.5f);
			titleLabel.color = new Color(1.0f, 0.0f, 0.0f);
		}


		protected override void
		 Dispose() {

			onYesClick = () => { };
			onNoClick = () => { };

			base.Dispose();

			// prefab化してinstantiateしているので、破棄
			GameObject.Destroy(gameObject);
		}

		#endregion
	}

} // namespace Jalriren.SceneController
