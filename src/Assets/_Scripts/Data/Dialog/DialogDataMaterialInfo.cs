/// <summary>
/// Data for the material info popup: the material id and the count to show.
/// </summary>
public class DialogDataMaterialInfo : DialogData
{
    public int Id { get; private set; }
    public int Count { get; private set; }

    public DialogDataMaterialInfo(int id, int count) : base(DialogType.MaterialInfoPopUp)
    {
        Id = id;
        Count = count;
    }
}
