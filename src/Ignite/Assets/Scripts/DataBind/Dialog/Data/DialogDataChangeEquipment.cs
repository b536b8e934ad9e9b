/*
 * Carries the change-equipment dialog's inputs: the selected character ID, the current equipment
 * and a callback taking HirableHeroData. All three are set once in the constructor, which fixes
 * the type to ChangeEquipment.
 */
using System;

public class DialogDataChangeEquipment : DialogData
{
    public int SelectedCharacterID { get; private set; }

    public EquipmentData CurrentEquipment { get; private set; }

    public Action<HirableHeroData> ChangeResultCallBack { get; private set; }

    public DialogDataChangeEquipment(int characterID, EquipmentData equipmentData, Action<HirableHeroData> resultCallback) : base(DialogType.ChangeEquipment)
    {
        SelectedCharacterID = characterID;
        CurrentEquipment = equipmentData;
        ChangeResultCallBack = resultCallback;
    }
}
