/*
 * Drives a debug login screen. Awake finds the button group and two input fields by object name
 * and reflects on the app's fayeProxyCreated field. Update polls that field every frame until it
 * reads true, then enables the buttons. Both login handlers parse the first field as an integer
 * and start a battle debug login, one with the entered address and one with a fixed address.
 */
using Jalriren.Core;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.LocalDebug {

	public class AutoLogin : MonoBehaviour {

		private App _app;

		private FieldInfo _field;

		private CanvasGroup _canvasGroup;

		private InputField _inputField;

		private InputField _ipaddrInputField;

		private bool _initialized;

		private void Awake() {
			_app = App.Instance;
			_field = Core.App.Instance.GetType().GetField("fayeProxyCreated", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			_canvasGroup = GameObject.Find("ButtonGroup").GetComponentInChildren<CanvasGroup>();
			_inputField = GameObject.Find("InputField").GetComponent<InputField>();
			_ipaddrInputField = GameObject.Find ("IpAddrInputField").GetComponent<InputField>();
		}

		private void Start() {

		}

		private void Update() {

			if (_initialized)
				return;

			// The cast assumes the field is a bool; once it reads true, later frames return early.
			_initialized = (bool)_field.GetValue (_app);

			if (_initialized) {
				_canvasGroup.interactable = true;
			}
		}

		public void OnClickLogin() {
			_app.BattleDebugLoginStart (int.Parse (_inputField.text), _ipaddrInputField.text);
		}

		public void OnClickSutoLocalLogin() {
			_app.BattleDebugLoginStart (int.Parse (_inputField.text), "192.168.15.33");
		}
	}
}
