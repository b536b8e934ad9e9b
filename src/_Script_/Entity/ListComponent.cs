using UnityEngine;

/// <summary>
/// The base of the characters and of the pooled objects (FreePoolableListComponent). CharacterBase's overrides of OnEnable
/// and OnDisable call the base; nothing in the game reads a list of the enabled components, so the base keeps none.
/// </summary>
public class ListComponent<T> : MonoBehaviour where T : ListComponent<T>
{
	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}
}
