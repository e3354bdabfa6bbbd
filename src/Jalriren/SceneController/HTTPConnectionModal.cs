/*
 * Shows a connection-waiting modal whose message is animated with trailing dots. Its child objects
 * are looked up by name on first use and cached. Show starts a single dot-cycling coroutine. Hide
 * stops that coroutine and clears its handle, so only one cycle runs at a time and the next Show
 * starts a fresh one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class HTTPConnectionModal : MonoBehaviour
	{
		GameObject _textGO;
		Text _text;
		GameObject _backgroundImageGO;
		GameObject _connectingGO;

		IEnumerator _updateTextCoroutine;
		string _message = " 通信中";


		GameObject textGO {
			get { 
				if (_textGO == null) {
					_textGO = this.FindDeep("Text");
				}
				return _textGO;
			}
		}

		GameObject backgroundImageGO {
			get { 
				if (_backgroundImageGO == null) {
					_backgroundImageGO = this.FindDeep("BackgroundImage");
				}
				return _backgroundImageGO;
			}
		}

		GameObject connectingGO {
			get { 
				if (_connectingGO == null) {
					_connectingGO = this.FindDeep("Connecting");
				}
				return _connectingGO;
			}
		}

		Text text {
			get { 
				if (_text == null) {
					_text = textGO.GetComponent<Text>();
				}
				return _text;
			}
		}

		/// <summary>
		/// Cycles the text through "message.", "message..", "message..." and plain "message", 0.1 s
		/// apart, for a 0.4-second loop. _message is read at every step, so a later Show message
		/// appears without restarting the coroutine.
		/// </summary>
		IEnumerator UpdateText() {
			while (true) {
				yield return new WaitForSeconds(0.1f);
				text.text = _message + ".";
				yield return new WaitForSeconds(0.1f);
				text.text = _message + "..";
				yield return new WaitForSeconds(0.1f);
				text.text = _message + "...";
				yield return new WaitForSeconds(0.1f);
				text.text = _message;
			}
		}

		public void Show(string message, bool isImageShow) {
			_message = message;
			text.text = message;

			gameObject.SetActive(true);
			// When isImageShow is false the text is hidden too, leaving only the active root.
			textGO.SetActive(isImageShow);
			backgroundImageGO.SetActive(isImageShow);
			connectingGO.SetActive(isImageShow);

			if(_updateTextCoroutine == null) {
				_updateTextCoroutine = UpdateText();
				StartCoroutine(_updateTextCoroutine);
			}
		}

		public void Hide() {
			gameObject.SetActive(false);
			if(_updateTextCoroutine != null) {
				StopCoroutine(_updateTextCoroutine);
			}
			_updateTextCoroutine = null;
		}
	}
}
