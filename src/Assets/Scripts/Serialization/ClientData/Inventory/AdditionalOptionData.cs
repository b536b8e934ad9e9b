using Boomlagoon.JSON;

/// <summary>
/// An additional option rolled on a piece of equipment: one of options[] of the equipment's JSON (metadata_id, value, is_lock).
/// Its Type comes from the equipment option table (CSVData.AdditionalOptionData).
/// </summary>
public class AdditionalOptionData
{
	public AdditionalOptionData(JSONObject json)
	{
		MetadataID = json.GetNumber("metadata_id").ToIntSafe();
		Value = json.ContainsKey("value") ? json.GetNumber("value") : 0;
		IsLock = json.GetBoolean("is_lock");

		CSVData.AdditionalOptionData tableData = Singleton.Normal<CSVData>.Instance.GetEquipmentOptionType(MetadataID);
		Type = tableData != null ? tableData.Type : AbilityEnums.ABILITY.NONE;
	}

	/// <summary>The option's id in the equipment option table.</summary>
	public int MetadataID { get; private set; }

	public AbilityEnums.ABILITY Type { get; private set; }

	/// <summary>How much (percent) it raises its ability.</summary>
	public double Value { get; private set; }

	/// <summary>Locked options keep their value when the equipment is reforged.</summary>
	public bool IsLock { get; set; }
}
