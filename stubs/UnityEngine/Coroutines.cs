// Stand-in for the Unity engine: coroutines and yield instructions, run on the frame clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float _until;

		public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }

		public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;

		public WaitWhile(Func<bool> predicate) { _predicate = predicate; }

		public override bool keepWaiting { get { return _predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _root;
		internal string _methodName;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal object _waitingOn;
		internal float _resumeAt;
		internal bool _done;
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> _running = new List<Coroutine>();

		internal static void Clear() { _running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { _owner = owner, _root = routine };
			c._stack.Push(routine);
			_running.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in _running.Where(c => c._owner == (object)owner && which(c)).ToArray()) Finish(c);
		}

		internal static void StopInactive(MonoBehaviour owner)
		{
			if (owner._gameObject == null || !owner._gameObject.activeInHierarchy) Stop(owner, c => true);
		}

		static void Finish(Coroutine c)
		{
			c._done = true;
			_running.Remove(c);
		}

		/// <summary>Resumes the coroutines whose wait is over: the frame's pass, or the end-of-frame pass.</summary>
		internal static void Run(bool endOfFrame)
		{
			foreach (var c in _running.ToArray())
			{
				if (c._done || (c._waitingOn is WaitForEndOfFrame) != endOfFrame) continue;
				if (Ready(c)) Advance(c);
			}
		}

		static bool Ready(Coroutine c)
		{
			var w = c._waitingOn;
			if (w == null || w is WaitForEndOfFrame) return true;
			if (w is WaitForSeconds) return Time.time >= c._resumeAt;
			var co = w as Coroutine;
			if (co != null) return co._done;
			var ao = w as AsyncOperation;
			if (ao != null) return ao.isDone;
			var cy = w as CustomYieldInstruction;
			if (cy != null) return !cy.keepWaiting;
			return true;
		}

		static void Advance(Coroutine c)
		{
			while (!c._done)
			{
				if (c._owner._destroyed) { Finish(c); return; }
				var top = c._stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c._done) return;
				if (!more)
				{
					c._stack.Pop();
					if (c._stack.Count == 0) { Finish(c); return; }
					continue;
				}
				var y = top.Current;
				var nested = y as IEnumerator;
				if (nested != null && !(y is CustomYieldInstruction))
				{
					c._stack.Push(nested);
					continue;
				}
				c._waitingOn = y;
				var wfs = y as WaitForSeconds;
				if (wfs != null) c._resumeAt = Time.time + wfs._seconds;
				return;
			}
		}
	}
}
