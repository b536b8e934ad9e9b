/*
 * Data for the auto-dismantle option dialog; it carries only the dialog type.
 */
using UnityEngine;

public class DialogDataEquipmentAutoDismantleOption : DialogData
{
    public DialogDataEquipmentAutoDismantleOption() : base(DialogType.EquipmentAutoDismantleOption)
    {

    }
}
