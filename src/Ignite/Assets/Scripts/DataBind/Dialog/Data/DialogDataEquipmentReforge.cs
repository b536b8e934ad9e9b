/// <summary>
/// Dialog data that looks up the equipment by ID in the player data at construction, before the
/// reforge dialog opens.
/// </summary>
public class DialogDataEquipmentReforge : DialogData
{
    public EquipmentData Equipment { get; private set; }

    public DialogDataEquipmentReforge(int equipmentId) : base(DialogType.EquipmentReforge)
    {
        Equipment = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetEquipmentDataByID((equipmentId));
    }
}
