using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component that keeps itself in the list of the enabled components of its class T while it is enabled (characters, projectiles).
/// A subclass that overrides OnEnable or OnDisable calls the base.
/// </summary>
public class ListComponent<T> : MonoBehaviour where T : ListComponent<T>
{
	// The enabled components of class T, in the order they were enabled.
	private static readonly List<T> _enabledComponents = new List<T>();

	protected virtual void OnEnable()
	{
		_enabledComponents.Add((T)this);
	}

	protected virtual void OnDisable()
	{
		_enabledComponents.Remove((T)this);
	}
}
