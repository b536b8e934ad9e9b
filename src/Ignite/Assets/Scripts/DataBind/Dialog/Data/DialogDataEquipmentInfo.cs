/// <summary>
/// Dialog data carrying one ID for the equipment info pop-up.
/// </summary>
public class DialogDataEquipmentInfo : DialogData
{
    public int Id { get; private set; }

    public DialogDataEquipmentInfo(int id) : base(DialogType.EquipmentInfoPopUp)
    {
        Id = id;
    }
}
