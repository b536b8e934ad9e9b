// Stand-in for the Unity engine: Time, Debug, Application, SystemInfo, Input, attributes and small enums.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		static float _unscaledTime;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return _unscaledTime; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Advance(float dt)
		{
			_unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		/// <summary>The real-time clock runs on with no frame: the app was away.</summary>
		internal static void Elapse(float seconds) { _unscaledTime += seconds; }

		internal static void Reset()
		{
			time = deltaTime = _unscaledTime = 0;
			timeScale = 1f;
		}
	}

	/// <summary>Writes to standard output with the level.</summary>
	public static class Debug
	{
		static void Write(string level, object message) { Console.Out.WriteLine(level + ": " + message); }

		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		/// <summary>
		/// The context object is ignored here; Unity also uses it to link the logged error to that
		/// object in the editor.
		/// </summary>
		public static void LogError(object message, Object context) { Write("Error", message); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args)); }
		public static void LogException(Exception exception) { Write("Exception", exception); }
		/// <summary>
		/// Draws nothing here; in Unity this shows the ray in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
		German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
		Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
		ChineseTraditional, Unknown, Hungarian = 18
	}

	public static class Application
	{
		/// <summary>
		/// Always Android here, whatever the machine; Unity reports the platform the player
		/// actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
		public static string dataPath { get { return Engine.DataPath; } }
		/// <summary>
		/// A fixed string here; Unity gives the version set in the player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }
		public static string identifier { get { return "com.ignite.talvotor"; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Always English here; Unity reports the language of the operating system.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		/// <summary>
		/// Always reachable by local network here; Unity reports the device's real connection
		/// state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		/// <summary>No browser here: the URL is printed.</summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }

		public static void Quit() { Engine.Quit(); }
	}

	public static class SystemInfo
	{
		/// <summary>One per machine.</summary>
		public static string deviceUniqueIdentifier { get; } = Engine.Hash(Environment.MachineName + Environment.UserName);
		public static string deviceModel { get { return "Player"; } }
		public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
	}

	public enum KeyCode { Escape = 27, Home = 278, Menu = 319 }

	/// <summary>Input as the Player gives it: a tap presses the pointer for one frame, a key line holds its key down for one frame.</summary>
	public static class Input
	{
		static bool _pointerDown;

		public static int touchCount { get { return _pointerDown ? 1 : 0; } }

		public static bool GetMouseButton(int button) { return button == 0 && _pointerDown; }

		public static bool GetMouseButtonDown(int button) { return button == 0 && _pointerDown; }

		static KeyCode? _keyDown;

		public static bool GetKey(KeyCode key) { return _keyDown == key; }

		public static bool GetKeyDown(KeyCode key) { return _keyDown == key; }

		/// <summary>Presses the pointer until the end of the next frame.</summary>
		internal static void PressPointer() { _pointerDown = true; }

		/// <summary>Holds the key down until the end of the next frame.</summary>
		internal static void PressKey(KeyCode key) { _keyDown = key; }

		internal static void EndFrame() { _pointerDown = false; _keyDown = null; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	/// <summary>The legacy animation and GUI event types, named by a delegate only.</summary>
	public sealed class AnimationState { }

	public sealed class Event { }
}
