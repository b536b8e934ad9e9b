/*
 * Dialog data of type EquipmentsOfHero carrying the weapon and accessory equipment given to the
 * constructor, plus an UpdateUI action property.
 */
using System;

public class DialogDataEquipmentsOfHero : DialogData
{
    public EquipmentData weaponData { get; private set; }

    public EquipmentData accessoryData { get; private set; }

    public Action UpdateUI { get; private set; }
    

    public DialogDataEquipmentsOfHero(EquipmentData f_weaponData, EquipmentData f_accessoryData) : base(DialogType.EquipmentsOfHero)
    {
        this.weaponData = f_weaponData;
        this.accessoryData = f_accessoryData;
    }
}
