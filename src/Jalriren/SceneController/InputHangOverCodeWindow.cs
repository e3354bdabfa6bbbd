/*
 * Yes/No window where the player enters a code and password to take over an account from another
 * device. Yes sends both fields to the hang-over proxy and closes the window. On success, the
 * login id becomes the uuid used for the request, the temporary id is reset, and a notice window
 * runs onComplete when dismissed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;

namespace Jalriren.SceneController{
	
	public class InputHangOverCodeWindow : WindowBase {
		public static bool isFromPlayerCreate = true;
		
		public override WindowType windowType { get { return WindowType.YesNo; } }
		
		private Button _yesButton;
		private Button yesButton {
			get {
				if(_yesButton == null) {
					_yesButton = gameObject.FindDeep ("YesButton").GetComponent<Button> ();
				}
				return _yesButton;
			}
		}
		
		private Button _noButton;
		private Button noButton {
			get {
				if(_noButton == null) {
					_noButton = gameObject.FindDeep ("NoButton").GetComponent<Button> ();
				}
				return _noButton;
			}
		}
		
		private InputField codeInputField;
		private InputField passInputField;
		/// <summary>
		/// Set only in the constructor, to true, so both buttons use the animated close.
		/// </summary>
		private bool _animation;
		
		public Action onComplete;
		
		public InputHangOverCodeWindow () {
			_animation = true;
		}
		
		protected override void Awake () {
			base.Awake ();
			codeInputField = gameObject.FindDeep ("HangOverCodeInputField").GetComponent<InputField> ();
			passInputField = gameObject.FindDeep ("HangOverPasswordInputField").GetComponent<InputField> ();
			
			yesButton.onClick.AddListener (() => {
				// Clicks are ignored unless mode is Opened; onComplete is read at click time, so
				// it can be assigned any time before the click.
				if(mode != Mode.Opened) return;
				onYesClick(codeInputField.text, passInputField.text, onComplete);
				if(_animation){
					AnimationClose();
				} else {
					Close();
				}
			});
			
			noButton.onClick.AddListener (() => {
				if(mode != Mode.Opened) return;
				if(_animation) {
					AnimationClose();
				} else {
					Close();
				}
			});
		}
		
		protected override void Dispose () {
			yesButton.onClick.RemoveAllListeners ();
			noButton.onClick.RemoveAllListeners ();
			base.Dispose ();
			// The listeners are removed before destruction, since Awake added them directly to the
			// buttons.
			GameObject.Destroy (this.gameObject);
		}
      
      private Action<string, string, Action> onYesClick = (code, pass, onComplete) => {
			String uuid;
			int osType = 2;
			bool isRestore = false;
			// 他端末引き継ぎのネットワーク問題対策用
			if(Jalriren.Core.SavableSingleton<TemporaryLoginID>.Instance.uuid == string.Empty) {
				uuid = System.Guid.NewGuid().ToString();
				Jalriren.Core.SavableSingleton<TemporaryLoginID>.Instance.uuid = uuid;
				// Saved before the request, so the id persists even if no response arrives.
				Jalriren.Core.SavableSingleton<TemporaryLoginID>.Instance.Save();
			} else {
				uuid = Jalriren.Core.SavableSingleton<TemporaryLoginID>.Instance.uuid;
				isRestore = true;
			}

			App.proxy.hangOverProxy.HangOver(code, pass, uuid, osType, isRestore, json => {
				// Only on success does the uuid become the permanent login id.
				Jalriren.Core.SavableSingleton<Jalriren.Core.LoginID>.Instance.uuid = uuid;
				Jalriren.Core.SavableSingleton<Jalriren.Core.LoginID>.Instance.Save();
				Jalriren.Core.SavableSingleton<TemporaryLoginID>.Instance.Reset();
				WindowManager.OpenWithModal( ConfirmWindow.Build( 
					"お知らせ", "機種変更が完了しました。", 
					() => {
						if(onComplete != null) onComplete(); 
					}, "閉じる" 
					), true
				);
			});
		};
		
	}
	
}
