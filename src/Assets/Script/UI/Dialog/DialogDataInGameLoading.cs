/// <summary>
/// Dialog data with no payload, tagged only with the in-game loading type.
/// </summary>
public class DialogDataInGameLoading : DialogData
{
	public DialogDataInGameLoading() : base(DialogType.InGameLoading)
	{}
}
