/// <summary>
/// Parameterless data object that opens the recommender code dialog.
/// </summary>
public class DialogDataShowRecommenderCode : DialogData
{
    public DialogDataShowRecommenderCode() : base(DialogType.ShowRecommenderCode)
    {
    }
}
