// Stand-in for Unity's engine: UnityEngine.SceneManagement. Scenes are made by Engine.MakeScene from the table
// the host registers (Engine.RegisterScene); see Engine.cs and Open.cs.
namespace UnityEngine.SceneManagement {
	public struct Scene {
		internal string sceneName;
		public string name { get { return sceneName ?? ""; } }
	}

	public static class SceneManager {
		public static Scene GetActiveScene () { return new Scene { sceneName = Engine.activeScene }; }
		public static AsyncOperation LoadSceneAsync (string sceneName) { return Engine.LoadSceneAsync(sceneName, false); }
		// Unity finishes a non-async load at the next frame.
		public static void LoadScene (string sceneName) { LoadSceneAsync(sceneName); }
	}
}
