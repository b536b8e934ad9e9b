/// <summary>
/// Dialog data with no payload, tagged only with the my-info dialog type.
/// </summary>
public class DialogDataMyInfo : DialogData
{
	public DialogDataMyInfo() : base(DialogType.MyInfo)
	{}
}
