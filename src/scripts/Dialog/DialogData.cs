// What a dialog is opened with: DialogManager.PushFirst builds the dialog of Type and hands this to its controller's Build.
// Each dialog's own data (DialogDataAlert, DialogDataReward, ...) derives from it and names its DialogType.
public class DialogData
{
	public DialogType Type { get; private set; }

	public DialogData(DialogType type)
	{
		Type = type;
	}
}
