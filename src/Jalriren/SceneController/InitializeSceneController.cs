/*
 * Startup scene that, on Start, closes the loading overlay and calls TapStartSceneController.Load.
 * Enter does nothing, and Quit raises the before-quit event if it has subscribers, then raises the
 * quit-complete event.
 */
using System;
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.SceneController{
	public class InitializeSceneController :SceneControllerBase {

		public override event Action onBeforeQuit;
		public override event Action onQuitComplete;

		public override string sceneName{ get { return "Initialize"; } }

		public override DisplayType displayType { get { return DisplayType.Fullscreen; } }
		
		protected override void Start () {
			SceneLoader.Instance.QuitOverlay ();
			TapStartSceneController.Load();
		}

		public override void Enter () {}

		public override void Quit () {
			if(onBeforeQuit != null) onBeforeQuit();
			onQuitComplete();
		}
		
	}
	
}
