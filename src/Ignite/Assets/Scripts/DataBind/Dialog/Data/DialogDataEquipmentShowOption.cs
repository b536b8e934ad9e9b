/// <summary>
/// Dialog data that looks up its equipment by ID in player data at construction;
/// DialogEquipmentShowOptionContext.UpdateData reads it.
/// </summary>
public class DialogDataEquipmentShowOption : DialogData
{
    public EquipmentData EquipmentData { get; private set; }

    public DialogDataEquipmentShowOption(int id) : base(DialogType.EquipmentShowOption)
    {
        EquipmentData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetEquipmentDataByID((id));
    }
}
