/// <summary>
/// Dialog data with no fields that opens the ChangeServer dialog type.
/// </summary>
public class DialogDataChangeServer : DialogData
{
	public DialogDataChangeServer()
		: base(DialogType.ChangeServer)
	{
	}
}
