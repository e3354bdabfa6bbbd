/*
 * Static entry points for one shared dialog built from a Resources prefab. Show sets the title,
 * message, and one or two buttons in blue or red variants. It can also make the backdrop
 * transparent, then parents the dialog to a canvas. The answer arrives through a static callback.
 * Yes and Cancel destroy the dialog and report ANSWER_YES or ANSWER_NO. ShutDown destroys it and
 * optionally reports ANSWER_NONE. Since both fields are static, a Show that finds the script
 * replaces the previous dialog and callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Util;

namespace Jalriren.UI.Com
{
	public class UiComModal : MonoBehaviour
	{
		public const int TYPE_NONE = 0;
		public const int TYPE_OK = 1;
		public const int TYPE_YES_NO = 2;
		
		public const int ANSWER_NONE = 0;
		public const int ANSWER_YES = 1;
		public const int ANSWER_NO = 2;
		
		/**
		 * @brief 表示ウィンドウのデータを保持するオブジェクト
		 * 
		 * シーン遷移でも破棄されないよう、静的な値にしておきます
		 */
		private static GameObject _dialog = null;
		
		/**
		 * @brief ユーザーの回答を返却するためのコールバック関数を保持するオブジェクト
		 * 
		 * シーン遷移でも破棄されないよう、静的な値にしておきます
		 */
		private static System.Action<int> _callback = null;
		
		public static void Show (
			bool blackVisible, 
		    string  title, 
		    string  message, 
		    System.Action<int> callback = null,
		    int type = TYPE_OK,
			string yesLabel = null,
			string noLabel = null,
			bool yesRed = false,
			bool noRed = false,
			string canvasName = null
		) {
			// ダイアログ表示、メッセージ、コールバック関数の設定
			// -----------
			
			if (_dialog != null) {
				// 表示中で内容違いは非対応
				Destroy (_dialog);
				_dialog = null;
			}
			_dialog = Instantiate (Resources.Load ("Prefabs/com/UiComModal")) as GameObject;
			if (_dialog == null) {
				Utils.LogError ("[UiComModal] _dialog == null");
			}
			
			UiComModal dialog = _dialog.GetComponent<UiComModal> ();
			if (dialog != null) {
				// The callback is stored even when null, which drops any earlier dialog's
				// callback.
				dialog.SetCallback(callback);
				dialog.SetTitle(title);
				dialog.SetMainText(message);
				dialog.SetButtons(type, yesLabel, noLabel, yesRed, noRed );
				dialog.SetBackground(blackVisible);
			} else {
				Utils.LogError("[UiComModal] not found script object");
				return;
			}

			// ダイアログを画面上に追加
			GameObject canvas = null;
			// The name goes straight to GameObject.Find, so a path such as "/Canvas" works.
			if (canvasName == null){
				canvas = GameObject.Find ("/Canvas");
			}else{
				canvas = GameObject.Find (canvasName);
			}
			
			if (canvas == null) {
				Utils.LogError ("[UiComModal] not found canvas object");
			}
			_dialog.transform.SetParent (canvas.transform, false);
		}
		
		private void SetBackground ( bool blackVisible ) {
			// When true, the prefab's backdrop colour is kept. When false, it becomes fully
			// transparent.
			if(blackVisible == false)
			{
				Image image = _dialog.GetComponent<Image>();
				image.color = new Color( 0, 0, 0, 0 );
			}
		}
		
		private void SetTitle (string title) {
			GameObject titleObject = _dialog.FindDeep("TitleText");
			// A null title leaves the prefab's default text.
			if (title != null) {
				titleObject.GetComponent<Text> ().text = title;
			}
		}

		private void SetMainText (string message) {
			// 本文
			GameObject mainObject = _dialog.FindDeep("MainText");
			mainObject.GetComponent<Text> ().text = message;
		}

		private void SetButtons (int type, string yesLabel, string noLabel, bool yesRed, bool noRed ) {
			// 青・赤ボタン
			GameObject yesButton = null;
			// The unchosen colour variant of each button is deactivated, so the prefab needs all
			// four button objects.
			if ( yesRed ) {
				yesButton = _dialog.FindDeep("YesRedButton");
				_dialog.FindDeep("YesBlueButton").SetActive(false);
			} else {
				yesButton = _dialog.FindDeep("YesBlueButton");
				_dialog.FindDeep("YesRedButton").SetActive(false);
			}
			
			GameObject noButton = null;
			if ( noRed ) {
				noButton = _dialog.FindDeep("NoRedButton");
				_dialog.FindDeep("NoBlueButton").SetActive(false);
			} else {
				noButton = _dialog.FindDeep("NoBlueButton");
				_dialog.FindDeep("NoRedButton").SetActive(false);
			}
			
			// Yes/NO Noボタン 表示調整
			if (type == TYPE_OK) {
				// 次へのみ
				noButton.SetActive (false);
				// TYPE_OK hides the no button and leaves the yes button at its prefab position.
				if (yesLabel != null) {
					yesButton.FindDeep("Text").GetComponent<Text>().text = yesLabel;
				}
			} else if (type == TYPE_YES_NO) {
				// 次へ、戻る
				yesButton.transform.localPosition = new Vector3 (-100, -125, 0);
				noButton.transform.localPosition = new Vector3 (100, -125, 0);
				if (yesLabel != null) {
					yesButton.FindDeep("Text").GetComponent<Text>().text = yesLabel;
				}
				if (noLabel != null) {
					noButton.FindDeep("Text").GetComponent<Text>().text = noLabel;
				}
			} else {
				// TYPE_NONE and any other value land here, leaving both chosen buttons visible at
				// their prefab positions.
				Utils.LogError ("[UiComModal] unknown dialog type");
			}
		}

		public void Yes () {
			// Unlike Cancel, Yes leaves both static fields set.
			if (_dialog != null) {
				Destroy (_dialog);
			}
			if (_callback != null) {
				_callback (UiComModal.ANSWER_YES);
			}
		}
		
		/// <summary>
		/// Cancel clears both statics, then answers ANSWER_NO.
		/// </summary>
		public void Cancel () {
			if (_dialog != null) {
				Destroy (_dialog);
			}
			System.Action<int> callback = _callback;
			// Cleared before the callback runs, so a callback that opens a new dialog keeps its new
			// callback.
			_callback = null;
			_dialog = null;
			if (callback != null) {
				callback (UiComModal.ANSWER_NO);
			}
		}
		
		public void SetCallback(System.Action<int> callback) {
			_callback = callback;
		}
		
		/**
		 * @brief 強制的にポップアップ表示を閉じる
		 * 
		 * @param[in] フラグ: true=closeするとき本来のcloseと同様に、callbackを実行する。 
		 *                    false=ただ単に屠るだけで、何も処理しない。 
		 */
		public static void ShutDown( bool enableCallback = false )
		{
			if (_dialog != null) {
				Destroy (_dialog);
			}
			// The callback runs after Destroy is requested. ANSWER_NONE lets the receiver tell a
			// forced close from a user choice.
			if (enableCallback && _callback != null) {
				_callback (UiComModal.ANSWER_NONE);
			}
		}
	}
}
