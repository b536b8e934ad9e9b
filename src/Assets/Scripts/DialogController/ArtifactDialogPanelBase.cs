using UnityEngine;

/// <summary>
/// A panel of an artifact dialog: it keeps the dialog's data and shows its part of it.
/// </summary>
public abstract class ArtifactDialogPanelBase<T> : MonoBehaviour where T : DialogData
{
	public T _originData;

	/// <summary>
	/// Overrides must call this base, or _originData is never set.
	/// </summary>
	public virtual void Initialize(T data, int id)
	{
		_originData = data;
	}
}
