/// <summary>
/// Dialog data carrying one ID for the equipment enchant pop-up.
/// </summary>
public class DialogDataEquipmentEnchant : DialogData
{
    public int ID { get; private set; }

    public DialogDataEquipmentEnchant(int id) : base(DialogType.EquipmentEnchantPopUp)
    {
        ID = id;
    }
}
