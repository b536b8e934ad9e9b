/*
 * Data-bind contexts for dialogs track whether they are built. The typed subclass forwards
 * UpdateData through an as cast, so a mismatched DialogData arrives as null.
 */
using Slash.Unity.DataBind.Core.Data;

public abstract class DialogContext : Context
{
	public bool IsAreadyBuild { get; private set; }

	public void OnBuild()
	{
		IsAreadyBuild = true;
	}

	public void OnClose()
	{
		IsAreadyBuild = false;
	}

    public abstract void UpdateData(DialogData data);
}

public abstract class DialogContext<T> : DialogContext where T : DialogData
{
    public abstract void UpdateData(T data);

    public override void UpdateData(DialogData data)
    {
        UpdateData(data as T);
    }
}
