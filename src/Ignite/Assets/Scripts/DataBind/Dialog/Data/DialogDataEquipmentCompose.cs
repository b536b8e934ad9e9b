/// <summary>
/// Dialog data carrying one ID for the equipment compose pop-up.
/// </summary>
public class DialogDataEquipmentCompose : DialogData
{
    public int ID { get; private set; }

    public DialogDataEquipmentCompose(int id) : base(DialogType.EquipmentComposePopUp)
    {
        ID = id;
    }
}
