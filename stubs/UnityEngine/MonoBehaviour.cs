// Stand-in for the Unity engine: MonoBehaviour and its coroutines.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Lets a behaviour start and stop its coroutines through Coroutines, and finds message methods
	/// by name and argument count, searching from the most derived type up to but not including
	/// MonoBehaviour and caching each lookup, a miss included; a message that returns an
	/// IEnumerator is started as a coroutine while its object is active.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool _awoken;
		[NonSerialized] internal bool _started;
		[NonSerialized] internal bool _enabledState;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (_destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			var m = Messages.Find(GetType(), methodName, 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, null);
			var c = StartCoroutine(routine);
			if (c != null) c._methodName = methodName;
			return c;
		}

		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }

		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c._root == routine); }

		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c._methodName == methodName); }

		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }
	}

	/// <summary>Message methods (Awake, Start, Update, ...) found by name as Unity finds them: any access level, the most derived one.</summary>
	internal static class Messages
	{
		static readonly System.Collections.Generic.Dictionary<(Type, string, int), MethodInfo> _cache = new System.Collections.Generic.Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int args)
		{
			var key = (type, name, args);
			MethodInfo m;
			if (_cache.TryGetValue(key, out m)) return m;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
				if (m != null) break;
			}
			_cache[key] = m;
			return m;
		}

		/// <summary>Calls a message; an exception is logged and the frame goes on, as in Unity.</summary>
		internal static object Call(MonoBehaviour mb, string name, params object[] args)
		{
			var m = Find(mb.GetType(), name, args.Length);
			if (m == null) return null;
			return Invoke(mb, m, args);
		}

		internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				var result = m.Invoke(m.IsStatic ? null : mb, args);
				var routine = result as IEnumerator;
				if (routine != null && !mb._destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}
}
