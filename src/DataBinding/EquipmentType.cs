// Short names for an equipment's type. Callers compare them with the equipment table's Type,
// so each is a CSVData.EquipmentData.EquipmentType value.
public static class EquipmentType
{
	public const CSVData.EquipmentData.EquipmentType Weapon = CSVData.EquipmentData.EquipmentType.WEAPON;
}
