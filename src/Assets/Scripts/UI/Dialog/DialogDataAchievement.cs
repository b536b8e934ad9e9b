/// <summary>
/// Dialog data with no fields that opens the Achievement dialog type.
/// </summary>
public class DialogDataAchievement : DialogData
{
	public DialogDataAchievement()
		: base(DialogType.Achievement)
	{
	}
}
