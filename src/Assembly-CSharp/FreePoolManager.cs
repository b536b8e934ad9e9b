using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses the objects made from a prefab: an object switched off (returned to the pool) is handed out again instead of a new copy.
/// </summary>
public class FreePoolManager
{
	private static FreePoolManager _instance;

	// The copies made from each prefab, in use (on) or free (off).
	private readonly Dictionary<GameObject, List<GameObject>> _pools = new Dictionary<GameObject, List<GameObject>>();

	public static FreePoolManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FreePoolManager();
			}
			return _instance;
		}
	}

	/// <summary>A free copy of prefab, or a new one when none is free, switched on and taken out of the pool's holder; its T.</summary>
	public T ReuseByPrefab<T>(GameObject prefab) where T : Component
	{
		List<GameObject> pool;
		if (!_pools.TryGetValue(prefab, out pool))
		{
			pool = new List<GameObject>();
			_pools[prefab] = pool;
		}

		// Copies destroyed with their scene are gone from the pool.
		pool.RemoveAll(copy => copy == null);

		GameObject reused = pool.Find(copy => !copy.activeSelf);
		if (reused == null)
		{
			reused = Object.Instantiate(prefab);
			reused.name = prefab.name;
			pool.Add(reused);
		}
		else
		{
			reused.transform.SetParent(null, true);
		}

		reused.SetActive(true);
		return reused.GetComponent<T>();
	}
}
