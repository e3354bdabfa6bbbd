/*
 * Keeps at most one busy modal from a Resources prefab, tracked in a static field. Its text is the
 * message plus a spinner frame that changes every 0.1 s until Hide stops the coroutine and
 * destroys it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Util;

namespace Jalriren.UI.Com
{
	public class UiComBlankModal : MonoBehaviour
	{	
		/**
		 * @brief 表示ウィンドウのデータを保持するオブジェクト
		 * 
		 * シーン遷移でも破棄されないよう、静的な値にしておきます
		 */
		private static GameObject _dialog = null;
		private string _message;
		private Text mainText;
		IEnumerator coroutine;
		string[] animationStr = new string[4]{ " |", " /", " -", " \\" };
	
		/**
		 * @brief 表示ウィンドウを生成して文言の更新を開始する
		 */
		public static void Show(string a_message, GameObject a_canvas = null)
		{
			// A second Show destroys the current modal and builds a new one.
			if (_dialog != null) {
				// 表示中で内容違いは非対応
				Destroy (_dialog);
				_dialog = null;
			}
			_dialog = Instantiate (Resources.Load ("Prefabs/com/UiComBlankModal")) as GameObject;
			if (_dialog == null) {
				Utils.LogError ("[UiComBlankModal] _dialog == null");
			}
			
			UiComBlankModal dialog = _dialog.GetComponent<UiComBlankModal> ();
			if (dialog != null) {
				dialog.SetMainText(a_message);
			} else {
				Utils.LogError("[UiComBlankModal] not found script object");
				return;
			}
			
			GameObject targetCanvas = a_canvas;
			if (targetCanvas == null) {
				// The fallback is a root-level object named Canvas.
				targetCanvas =  GameObject.Find ("/Canvas");
			}
			if (targetCanvas == null) {
				Utils.LogError ("[UiComModal] not found canvas object");
			}
			_dialog.transform.SetParent (targetCanvas.transform, false);
			dialog.StartAnimate();
		}

		/**
		 * @brief メンバ変数を初期化してから文言の更新を開始する
		 */
		void StartAnimate()
		{
			// Looks up MainText through the static _dialog, which is this component's own object
			// when reached from Show.
			mainText = _dialog.FindDeep("MainText").GetComponent<Text>();
			coroutine = ShowMainText();
			StartCoroutine(coroutine);
		}

		/**
		 * @brief 文言の更新を行っているコルーチンを停止する。
		 */
		void StopAnimate()
		{
			if (this.coroutine != null) {
				StopCoroutine(this.coroutine);
			}
		}

		/**
		 * @brief 文言設定
		 * @param[in] message 文言
		 */
		void SetMainText(string message)
		{
			_message = message;
		}

		/**
		 * @brief 文言を反映する非同期処理
		 */
		IEnumerator ShowMainText()
		{
			int counter = 0;
			while (true) {
				// counter % 4 cycles the four frames, so counter 5 shows frame 1.
				mainText.text = _message + animationStr[counter%4];
				counter++;
				yield return new WaitForSeconds (0.1f);
			}
		}

		/**
		 * @brief 強制的に表示ウィンドウを開放する
		 */
		public static void Hide()
		{
			if (_dialog != null) {
				UiComBlankModal dialog = _dialog.GetComponent<UiComBlankModal> ();
				// Stops the coroutine before destroying and clears the static so the next Show
				// starts fresh.
				dialog.StopAnimate();
				Destroy (_dialog);
				_dialog = null;
			}
		}
	}
}
