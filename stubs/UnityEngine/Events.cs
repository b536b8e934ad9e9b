// Stand-in for the Unity engine: UnityEvent and its listeners (runtime listeners only; nothing comes from the inspector).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal readonly List<Delegate> _listeners = new List<Delegate>();

		/// <summary>The calls the inspector wired (a script's method on an object of the scene or prefab): they are copied
		/// with the object, pointed at the copies, and run before the runtime listeners.</summary>
		internal readonly List<KeyValuePair<Object, MethodInfo>> _persistent = new List<KeyValuePair<Object, MethodInfo>>();
		/// <summary>The argument the inspector gave each persistent call (null for a call without one).</summary>
		internal readonly List<object> _arguments = new List<object>();

		public void RemoveAllListeners() { _listeners.Clear(); }

		protected void InvokePersistent(object[] args)
		{
			var calls = _persistent.ToArray();
			for (int i = 0; i < calls.Length; i++)
				if (!Object.IsNull(calls[i].Key))
					calls[i].Value.Invoke(calls[i].Key, i < _arguments.Count && _arguments[i] != null ? new[] { _arguments[i] } : calls[i].Value.GetParameters().Length == 0 ? null : args);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { _listeners.Add(call); }

		public void Invoke()
		{
			InvokePersistent(null);
			foreach (var d in _listeners.Cast<UnityAction>().ToArray()) d();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
		public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (var d in _listeners.Cast<UnityAction<T0>>().ToArray()) d(arg0); }
	}
}

namespace UnityEditor.Events
{
	/// <summary>The editor's wiring of an event to a script's method, as a scene or prefab file keeps it.</summary>
	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call)
		{
			unityEvent._persistent.Add(new System.Collections.Generic.KeyValuePair<UnityEngine.Object, System.Reflection.MethodInfo>((UnityEngine.Object)call.Target, call.Method));
			unityEvent._arguments.Add(null);
		}

		/// <summary>A call that takes the event's value (a toggle's state), as the inspector's dynamic wiring gives it.</summary>
		public static void AddPersistentListener<T0>(UnityEngine.Events.UnityEvent<T0> unityEvent, UnityEngine.Events.UnityAction<T0> call)
		{
			unityEvent._persistent.Add(new System.Collections.Generic.KeyValuePair<UnityEngine.Object, System.Reflection.MethodInfo>((UnityEngine.Object)call.Target, call.Method));
			unityEvent._arguments.Add(null);
		}

		/// <summary>A call with the object argument the inspector gives it (e.g. a toggle's event wired to a method taking that toggle).</summary>
		public static void AddObjectPersistentListener<T>(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Events.UnityAction<T> call, T argument) where T : UnityEngine.Object
		{
			unityEvent._persistent.Add(new System.Collections.Generic.KeyValuePair<UnityEngine.Object, System.Reflection.MethodInfo>((UnityEngine.Object)call.Target, call.Method));
			unityEvent._arguments.Add(argument);
		}

		/// <summary>The wiring to a method that takes a bool, with the value the inspector gives it.</summary>
		public static void AddBoolPersistentListener(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Events.UnityAction<bool> call, bool argument)
		{
			unityEvent._persistent.Add(new System.Collections.Generic.KeyValuePair<UnityEngine.Object, System.Reflection.MethodInfo>((UnityEngine.Object)call.Target, call.Method));
			unityEvent._arguments.Add(argument);
		}

	}
}
