// Stand-in for the Unity engine: scenes are builders registered by name (Engine.RegisterScene); a load runs at the next frame's start.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static Scene _active;
		static string _pending;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return _active; }

		public static void LoadScene(string sceneName) { _pending = sceneName; }

		public static void LoadScene(string sceneName, LoadSceneMode mode) { _pending = sceneName; }

		internal static void RunPendingLoad()
		{
			if (_pending == null) return;
			_active = new Scene { name = _pending };
			_pending = null;
			Engine.LoadScene(_active.name);
			sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
		}

		internal static void Reset()
		{
			_active = default(Scene);
			_pending = null;
			sceneLoaded = null;
		}
	}
}
