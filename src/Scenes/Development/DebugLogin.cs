/*
 * Development login screen that connects scene UI, found by object name, to the App login and
 * player-creation calls. Awake needs objects with those exact names in the scene and sets the
 * buttons from the stored UUID. A login button starts a login whose callback sets _login. Update
 * then polls until App reports fayeProxyCreated and calls OnInitializeComplete once. OnDisable
 * clears both flags so the wait can run again after the object is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;

namespace Scenes.Development
{
	public class DebugLogin : MonoBehaviour
	{
		private InputField _inputField;

		private InputField _ipaddrInputField;

		private InputField _uuidField;

		private Button _createPlayerButton;

		private Button _uuidLoginButton;

		private bool _initialized;

		private bool _login;

		void Awake()
		{
			_inputField = GameObject.Find("InputField").GetComponent<InputField>();
			_ipaddrInputField = GameObject.Find("IpAddrInputField").GetComponent<InputField>();
			_uuidField = GameObject.Find("UuidField").GetComponent<InputField>();
			_createPlayerButton = GameObject.Find("CreatePlayerButton").GetComponent<Button>();
			_uuidLoginButton = GameObject.Find("UuidLoginButton").GetComponent<Button>();
			RefreshUuidField();
		}

		void Update()
		{
			// Polling starts only after a login callback and stops once initialization has been
			// triggered.
			if (_initialized || !_login) return;

			_initialized = App.Instance.fayeProxyCreated;

			if (_initialized)
			{
				App.Instance.OnInitializeComplete(ServerConfig.Instance.authServer, true);
			}
		}

		public void OnClickUserIdLogin()
		{
			// int.Parse throws if the field does not hold a whole number.
			App.Instance.DebugLoginStart(int.Parse(_inputField.text), _ipaddrInputField.text,
				() => { _login = true; });
		}

		public void OnClickUuidLogin()
		{
			ServerConfig.Instance.SetConfigFromDebugInput(_ipaddrInputField.text);

			App.Instance.UuidLoginStart(ServerConfig.Instance.authServer,
				() => { _login = true; });
		}

		public void OnClickStagingLogin()
		{
			// No callback is passed, so _login stays false and Update never completes
			// initialization on this path.
			App.Instance.DebugLoginStart(int.Parse(_inputField.text), "192.168.13.4:3000", null);
		}

		/// <summary>
		/// Each of these buttons writes a preset server address into the address field, where the
		/// login and create-player calls read it.
		/// </summary>
		public void OnClickSetStagingAddr()
		{
			_ipaddrInputField.text = "https://staging-1.server.example:443";
		}
		public void OnClickSetStagingAddr2()
		{
			_ipaddrInputField.text = "192.168.13.4:10000";
		}
		public void OnClickSetStagingAddr3()
		{
			_ipaddrInputField.text = "203.0.113.10:80";
		}
		public void OnClickSetStagingAddr4()
		{
			_ipaddrInputField.text = "https://staging-4.server.example:443";
		}

		public void OnClickEffectSceneButton()
		{
			SceneLoader.Instance.LoadSceneAsync("EffectTest");
		}

		public void OnClickCreatePlayer()
		{
			ServerConfig.Instance.SetConfigFromDebugInput(_ipaddrInputField.text);
			App.Instance.CreatePlayer(ServerConfig.Instance.authServer);
		}

		/// <summary>
		/// Clears both saved records, then refreshes the field and buttons from whatever UUID is
		/// still stored.
		/// </summary>
		public void OnClickUuidDelete()
		{
			LoginID loginID = SavableSingleton<LoginID>.Instance;
			loginID.Reset();

			InputTransferCode inputTransferCode = SavableSingleton<InputTransferCode>.Instance;
			inputTransferCode.Reset();

			RefreshUuidField();
		}

		public void OnClickUuidOverwrite()
		{
			// Saves the typed text as the login UUID, then refreshes the button states to match.
			LoginID loginID = SavableSingleton<LoginID>.Instance;
			loginID.uuid = _uuidField.text;
			loginID.Save();

			RefreshUuidField();
		}

		/// <summary>
		/// UUIDフィールドをリフレッシュ
		/// </summary>
		private void RefreshUuidField()
		{
			LoginID loginID = SavableSingleton<LoginID>.Instance;
			string uuid = loginID.uuid;
			// With a stored UUID only UUID login is enabled. Without one only player creation is.
			if (uuid != string.Empty)
			{
				_uuidField.text = uuid;
				_createPlayerButton.interactable = false;
				_uuidLoginButton.interactable = true;
			}
			else
			{
				_uuidField.text = string.Empty;
				_createPlayerButton.interactable = true;
				_uuidLoginButton.interactable = false;
			}
		}

		void OnDisable()
		{
			_initialized = false;
			_login = false;
		}
	}
}
