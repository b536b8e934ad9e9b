/// <summary>
/// Data for the consumable info popup: the item id and the count to show.
/// </summary>
public class DialogDataConsumableInfo : DialogData
{
    public int Id { get; private set; }
    public int Count { get; private set; }

    public DialogDataConsumableInfo(int id, int count) : base(DialogType.ConsumableInfoPopUp)
    {
        Id = id;
        Count = count;
    }
}
