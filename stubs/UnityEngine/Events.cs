// Stand-in for the Unity engine: UnityEvent and its listeners (runtime listeners only; nothing comes from the inspector).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal readonly List<Delegate> _listeners = new List<Delegate>();

		public void RemoveAllListeners() { _listeners.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { _listeners.Add(call); }
		public void Invoke() { foreach (var d in _listeners.Cast<UnityAction>().ToArray()) d(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (var d in _listeners.Cast<UnityAction<T0>>().ToArray()) d(arg0); }
	}
}
