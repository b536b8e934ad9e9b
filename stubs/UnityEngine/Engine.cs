// Stand-in for the Unity engine: the part of the player that runs the frames. Not a Unity type:
// the Player (or a test) sets the paths, registers the scene builders and steps the frames here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<Object> _destroyQueue = new List<Object>();
		internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

		/// <summary>The folder that Resources.Load reads (src/Assets/Resources).</summary>
		public static string ResourcesPath { get; set; } = "Assets/Resources";

		/// <summary>The file that PlayerPrefs keeps its values in.</summary>
		public static string PlayerPrefsPath { get { return PlayerPrefs._path; } set { PlayerPrefs.Open(value); } }

		public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");

		public static string DataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-data");

		public static bool QuitRequested { get; internal set; }

		/// <summary>A request is waiting for its reply: a player that steps frames faster than real time slows to it.</summary>
		public static bool NetworkBusy { get { return WWW.Busy; } }

		/// <summary>A scene is a builder that makes its objects, as the scene file would.</summary>
		public static void RegisterScene(string name, Action build) { Scenes[name] = build; }

		internal static readonly Dictionary<string, Action<GameObject>> Prefabs = new Dictionary<string, Action<GameObject>>();

		/// <summary>A prefab's content, as the prefab file would hold it: Resources.Load of that path gives a prefab the
		/// builder has filled (still a blank prefab for whatever else it is asked for). A path ending in '/' is a folder:
		/// the builder makes every prefab in it that has no builder of its own.</summary>
		public static void RegisterPrefab(string path, Action<GameObject> build) { Prefabs[path] = build; }

		/// <summary>Holds the key down for the next frame, as Input.GetKeyDown and GetKey read it.</summary>
		public static void PressKey(KeyCode key) { Input.PressKey(key); }

		/// <summary>Drops every object, scene and pending callback: a fresh player.</summary>
		public static void Reset()
		{
			foreach (var go in _objects.ToArray()) DestroyNow(go, false);
			_objects.Clear();
			_behaviours.Clear();
			_destroyQueue.Clear();
			Coroutines.Clear();
			SceneManagement.SceneManager.Reset();
			Time.Reset();
			Input.EndFrame();
			QuitRequested = false;
		}

		/// <summary>Runs one frame of deltaTime seconds: a pending scene load, Start, Update, coroutines, LateUpdate, end of frame, destruction.</summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			SceneManagement.SceneManager.RunPendingLoad();
			foreach (var mb in _behaviours.ToArray())
				if (mb._enabledState && !mb._started && !mb._destroyed)
				{
					mb._started = true;
					Messages.Call(mb, "Start");
				}
			foreach (var mb in _behaviours.ToArray())
				if (mb._enabledState && mb._started && !mb._destroyed) Messages.Call(mb, "Update");
			Coroutines.Run(false);
			foreach (var mb in _behaviours.ToArray())
				if (mb._enabledState && mb._started && !mb._destroyed) Messages.Call(mb, "LateUpdate");
			Coroutines.Run(true);
			RunDestroyQueue();
			Input.EndFrame();
			// Changed PlayerPrefs go to the file at the end of every frame; Unity writes them on
			// Save and when the application quits.
			PlayerPrefs.Flush();
		}

		/// <summary>Application.Quit: OnApplicationQuit to every behaviour, the scene's before those kept by DontDestroyOnLoad
		/// (the singletons' manager among them), as the game relies on; then the player stops.</summary>
		internal static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			foreach (var mb in _behaviours.Where(mb => !mb._destroyed).OrderBy(mb => mb.transform.root.gameObject._keepOnLoad).ToArray())
				if (!mb._destroyed) Messages.Call(mb, "OnApplicationQuit");
			// No OnDisable or OnDestroy follows and nothing is destroyed, whereas Unity destroys
			// every object as the application quits.
			PlayerPrefs.Flush();
		}

		/// <summary>The player leaves the app and comes back SECONDS later, as Android tells it: OnApplicationPause(true) and
		/// OnApplicationFocus(false); the real-time clock runs on with no frames (meanwhile the wait given, if any); then
		/// OnApplicationFocus(true) and OnApplicationPause(false).</summary>
		public static void Away(float seconds, Action meanwhile = null)
		{
			Send("OnApplicationPause", true);
			Send("OnApplicationFocus", false);
			if (meanwhile != null) meanwhile();
			Time.Elapse(seconds);
			Send("OnApplicationFocus", true);
			Send("OnApplicationPause", false);
		}

		static void Send(string message, bool value)
		{
			foreach (var mb in _behaviours.ToArray())
				if (mb._enabledState && !mb._destroyed) Messages.Call(mb, message, value);
		}

		internal static string Hash(string s)
		{
			using (var md5 = System.Security.Cryptography.MD5.Create())
				return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLowerInvariant();
		}

		internal static void Register(GameObject go) { _objects.Add(go); }

		internal static IEnumerable<GameObject> AllObjects() { return _objects.Where(g => !g._destroyed && !g._isAsset); }

		/// <summary>The scene's root objects, in the order they were made.</summary>
		public static IEnumerable<GameObject> Roots() { return AllObjects().Where(g => g.transform._parent == null).ToArray(); }

		/// <summary>The objects of the type on active objects, as Unity finds them: a disabled component too.</summary>
		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (type == typeof(GameObject)) return AllObjects().Where(g => g.activeInHierarchy).ToArray();
			return AllObjects().Where(g => g.activeInHierarchy)
				.SelectMany(g => g._components.Where(c => !c._destroyed && type.IsInstanceOfType(c)))
				.Cast<Object>().ToArray();
		}

		internal static void Added(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			_behaviours.Add(mb);
			Refresh(mb);
		}

		/// <summary>Brings a behaviour to its state: Awake on first activation, OnEnable / OnDisable as it turns on and off.</summary>
		internal static void Refresh(Behaviour b)
		{
			var mb = b as MonoBehaviour;
			if (mb == null || mb._destroyed || mb._gameObject == null) return;
			bool active = mb.gameObject.activeInHierarchy;
			if (active && !mb._awoken)
			{
				mb._awoken = true;
				Messages.Call(mb, "Awake");
				if (mb._destroyed) return;
				active = mb.gameObject.activeInHierarchy;
			}
			bool on = active && mb.enabled;
			if (on == mb._enabledState) return;
			mb._enabledState = on;
			if (!on) Coroutines.StopInactive(mb);
			Messages.Call(mb, on ? "OnEnable" : "OnDisable");
		}

		/// <summary>Joins a copied hierarchy to the frame loop and wakes it.</summary>
		internal static void Activate(GameObject root)
		{
			foreach (var go in root.SelfAndDescendants(true).ToArray())
				foreach (var mb in go._components.OfType<MonoBehaviour>())
					_behaviours.Add(mb);
			RefreshTree(root);
		}

		internal static void RefreshTree(GameObject root)
		{
			foreach (var go in root.SelfAndDescendants(true).ToArray())
				foreach (var c in go._components.ToArray())
					Refresh(c as Behaviour);
		}

		internal static void ScheduleDestroy(Object obj) { _destroyQueue.Add(obj); }

		static void RunDestroyQueue()
		{
			var due = _destroyQueue.ToArray();
			_destroyQueue.Clear();
			foreach (var obj in due)
				if (!Object.IsNull(obj)) DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj, bool messages = true)
		{
			var go = obj as GameObject;
			var c = obj as Component;
			if (c is Transform) go = c.gameObject;
			if (go != null)
			{
				foreach (var child in go.SelfAndDescendants(true).Reverse().ToArray())
					foreach (var comp in child._components.ToArray())
						DestroyComponent(comp, messages);
				foreach (var child in go.SelfAndDescendants(true).ToArray()) child._destroyed = true;
				var parent = go.transform._parent;
				if (parent != null) parent._children.Remove(go.transform);
				_objects.Remove(go);
				return;
			}
			if (c != null) { DestroyComponent(c, messages); c.gameObject._components.Remove(c); }
			else obj._destroyed = true;
		}

		static void DestroyComponent(Component c, bool messages)
		{
			if (c._destroyed) return;
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (messages && mb._enabledState) Messages.Call(mb, "OnDisable");
				mb._enabledState = false;
				Coroutines.Stop(mb, x => true);
				if (messages && mb._awoken) Messages.Call(mb, "OnDestroy");
				_behaviours.Remove(mb);
			}
			c._destroyed = true;
		}

		/// <summary>LoadScene: destroys the roots not kept by DontDestroyOnLoad, then builds the scene.</summary>
		internal static void LoadScene(string name)
		{
			Action build;
			if (!Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (var root in Roots())
				if (!root._keepOnLoad) DestroyNow(root);
			build();
		}
	}
}
