using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A value that tells its subscribers when it changes. Each subscriber is tied to a GameObject and is dropped once that object is destroyed.
/// </summary>
public class ObjectObs<T>
{
	public delegate void StateChangeHandler(T value);

	private struct Subscriber
	{
		public GameObject Owner;
		public StateChangeHandler Handler;
	}

	private T _value;
	private readonly List<Subscriber> _subscribers = new List<Subscriber>();

	public ObjectObs(T value)
	{
		_value = value;
	}

	/// <summary>Setting a different value calls every live subscriber with it.</summary>
	public T Val
	{
		get { return _value; }
		set
		{
			if (EqualityComparer<T>.Default.Equals(_value, value))
				return;
			_value = value;
			Notify();
		}
	}

	public void Subscribe(GameObject owner, StateChangeHandler handler)
	{
		if (handler == null)
			return;
		_subscribers.Add(new Subscriber { Owner = owner, Handler = handler });
	}

	public void DeSubscribe(GameObject owner, StateChangeHandler handler)
	{
		_subscribers.RemoveAll(s => ReferenceEquals(s.Owner, owner) && s.Handler == handler);
	}

	private void Notify()
	{
		_subscribers.RemoveAll(s => s.Owner == null);
		Subscriber[] subscribers = _subscribers.ToArray();
		for (int i = 0; i < subscribers.Length; ++i)
		{
			if (subscribers[i].Owner == null)
				continue;
			subscribers[i].Handler(_value);
		}
	}
}
