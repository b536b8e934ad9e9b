/// <summary>
/// Dialog data with no payload that asks for the recommender-code registration dialog.
/// </summary>
public class DialogDataRegistRecommender : DialogData
{
	public DialogDataRegistRecommender() : base(DialogType.RegistRecommender)
	{
	}
}
