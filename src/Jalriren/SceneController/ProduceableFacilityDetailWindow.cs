/*
 * Modal detail window for a production facility, built from a prefab with a title, body text and a
 * confirm button label. The confirm button runs the action supplied to Build and then closes with
 * animation. Dispose resets that action, runs the base cleanup and destroys the window's
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;

namespace Jalriren.SceneController
{
	/// <summary>
	/// 生産施設詳細ウィンドウ
	/// </summary>
	public class ProduceableFacilityDetailWindow : WindowBase
	{
		/// <summary>
		/// 確認ボタン
		/// </summary>
		private Button _confirmButton;
		private Button confirmButton
		{
			get
			{
				if (_confirmButton == null)
				{
					// Found by child name on first use and cached; the label setter below searches
					// inside this button for its "Text" child.
					_confirmButton = this.FindDeep("ConfirmButton", true).GetComponent<Button>();
				}

				return _confirmButton;
			}
		}

		/// <summary>
		/// 確認ボタンのラベル設定
		/// </summary>
		private Text _confirmButtonLabel;
		public string confirmButtonLabel 
		{ 
			set 
			{
				if (_confirmButtonLabel == null)
				{
					_confirmButtonLabel = confirmButton.FindDeep("Text", true).GetComponent<Text>();
				}

				_confirmButtonLabel.text = value; 
			} 
		}

		/// <summary>
		/// 確認ボタンが叩かれた時に呼ばれるアクション
		/// </summary>
		protected System.Action onConfirmClick = () => {};

		/// <summary>
		/// Awake
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// The listener reads onConfirmClick at click time, so the action Build adds after
			// instantiation is the one that runs.
			confirmButton.onClick.AddListener(() => {
				if (onConfirmClick != null)
				{
					onConfirmClick();
				}
				AnimationClose();
			});
		}

		/// <summary>
		/// 生産施設詳細ウィンドウのビルド
		/// 
		/// 使う側は
		/// ProduceableFacilityDetailWindow window = ProduceableFacilityDetailWindow.Build("タイトル", "説明", （閉じる時処理);
		/// WindowManager.OpenWithModal(window, true);
		/// こんな感じで呼ぶ
		/// </summary>
		/// <returns></returns>
		/// <param name="titleStr">タイトル文字列</param>
		/// <param name="mainStr">説明文字列</param>
		/// <param name="onConfirmClick">閉じる時処理</param>
		/// <param name="confirmButtonLabel">確認ボタンのラベルの設定</param>
		public static ProduceableFacilityDetailWindow Build(string titleStr, string mainStr, System.Action onConfirmClick = null, string confirmButtonLabel = "閉じる")
		{
			// The prefab comes from the static detailWindowPrefab on
			// ProduceableFacilityMenuSceneController.
			var go = GameObject.Instantiate(ProduceableFacilityMenuSceneController.detailWindowPrefab);
			ProduceableFacilityDetailWindow window = go.GetComponent<ProduceableFacilityDetailWindow>();
			window.titleText = titleStr;
			window.mainText = mainStr;
			window.confirmButtonLabel = confirmButtonLabel;
			// Combined onto the no-op default with +=; a null argument leaves the default
			// unchanged.
			window.onConfirmClick += onConfirmClick;
			return window;
		}

		/// <summary>
		/// 破棄
		/// </summary>
		protected override void Dispose()
		{
			// The action is reset to a no-op before the base cleanup and the destruction of the
			// GameObject.
			onConfirmClick = () => {};

			base.Dispose();

			GameObject.Destroy(gameObject);
		}
	}
}
