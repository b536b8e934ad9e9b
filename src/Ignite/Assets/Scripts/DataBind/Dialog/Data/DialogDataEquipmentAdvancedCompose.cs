/*
 * Holds the inputs for the advanced compose pop-up: a main ID, a sub ID and the equipment contexts
 * to show. The sequence is stored as passed, so a lazy sequence is only enumerated when it is
 * read.
 */
using System.Collections;
using System.Collections.Generic;
using Ignite.DataBind.Data;

public class DialogDataEquipmentAdvancedCompose : DialogData
{
    public int MainID { get; private set; }

    public int SubID { get; private set; }

    public IEnumerable<EquipmentItemContext> Equipments { get; private set; }

    public DialogDataEquipmentAdvancedCompose(int mainId, int subId, IEnumerable<EquipmentItemContext> equipments) : base(DialogType.EquipmentAdvancedComposePopUp)
    {
        MainID = mainId;
        SubID = subId;
        Equipments = equipments;
    }
}
