/*
 * Holds an optional room password and shows a lock-on or lock-off marker depending on whether it
 * is set. A click opens an input window: input that passes ValidatePassword is stored, while other
 * input opens a notice that reopens the input window when closed. Cancelling clears the password,
 * and OnEnable also clears it each time the area is shown.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalriren.UI;

namespace Jalriren.SceneController
{
	public class PasswordArea : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField] private Text _passwordText;
		[SerializeField] private InputPasswordWindow _window;
		[SerializeField] private GameObject _lockOnGO;
		[SerializeField] private GameObject _lockOffGO;

		public string password {
			get {
				return _passwordText.text;
			}
			// The lock markers follow the stored text: null or empty shows lock-off, and anything
			// else shows lock-on.
			set {
				_passwordText.text = value;

				if (string.IsNullOrEmpty(_passwordText.text)) {
					_lockOffGO.SetActive(true);
					_lockOnGO.SetActive(false);
				}
				else {
					_lockOffGO.SetActive(false);
					_lockOnGO.SetActive(true);
				}
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			OpenEnterWindow();
		}

		private void OpenEnterWindow()
		{
			var w = UnityEngine.Object.Instantiate(_window.gameObject).GetComponent<InputPasswordWindow>();

			w.Initialize(
				"4桁の番号を入力して、一緒に\n大トバリを討伐したい友達に\n教えてください。",
				password => {
					if (ValidatePassword(password)) {
						this.password = password;
					}
					else {
						WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "4桁の数字を入力してください。", 
						                                               () => {
							OpenEnterWindow();
						}, "閉じる"), true);
					}
				},
				() => { this.password = null; }
			);

			WindowManager.OpenWithModal(w, true);
		}

		void OnEnable()
		{
			password = null;
		}

		/// <summary>
		/// Accepts exactly four digit characters: "1234" passes, while "123" or "12a4" fail. In
		/// .NET, \d matches Unicode decimal digits, not just ASCII ones.
		/// </summary>
		public static bool ValidatePassword(string password)
		{
			return Regex.IsMatch(password, @"^\d{4}$");
		}
	}
}
