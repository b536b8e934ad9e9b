using UnityEngine;

// The script on a dialog's view. DialogManager makes it once for its DialogType under the scene's Canvas, then, each time
// the dialog opens, shows it and calls Build with the data; when the dialog closes it calls OnClose and hides it, keeping
// the object for the next time (so a controller resets in OnClose what Build filled).
public abstract class DialogController : MonoBehaviour
{
	// The dialog this controller shows; set by DialogManager when it makes the controller.
	public DialogType DialogType { get; internal set; }

	// A holding dialog is not closed by the back button (a battle in progress, an animation that must end).
	public bool IsHolding { get; protected set; }

	// False keeps the back button from closing the dialog even when it isn't holding.
	public virtual bool IsBackButtonEnabled
	{
		get
		{
			return true;
		}
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	// Shows the data; called on every PushFirst of this dialog, also while it is already open.
	public virtual void Build(DialogData data)
	{
	}

	// The dialog is closing.
	public virtual void OnClose()
	{
	}
}
