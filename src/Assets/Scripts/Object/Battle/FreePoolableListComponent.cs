using UnityEngine;

/// <summary>
/// A ListComponent made and reused by FreePoolManager (FreePoolManager.instance.ReuseByPrefab): ReturnToPool switches it off and parks it
/// under the holder object named by GetDisabledObjectHolderName, where ReuseByPrefab finds it again.
/// </summary>
public class FreePoolableListComponent<T> : ListComponent<T> where T : FreePoolableListComponent<T>
{
	private static GameObject _disabledObjectHolder;

	public void ReturnToPool()
	{
		gameObject.SetActive(false);

		if (_disabledObjectHolder == null)
		{
			_disabledObjectHolder = new GameObject(GetDisabledObjectHolderName());
		}
		transform.SetParent(_disabledObjectHolder.transform, false);
	}

	/// <summary>The name of the object that holds the returned components of this class.</summary>
	protected virtual string GetDisabledObjectHolderName()
	{
		return string.Format("(Pool){0}", typeof(T).Name);
	}
}
