/// <summary>
/// The texts the planners gave for keys the string table may lack: shown when the key has no text.
/// </summary>
public static class PlanningLocalizingKey
{
	public const string DetailInfo_2G5_2X5 = "Detail Info";
	public const string E_akGold_2H4_879 = "Earn Gold";
	public const string ProductionTime_5W9_4S6 = "Production Time";
	public const string UpgradeCost_2U9_45Q = "Upgrade Cost";
	public const string Ok_5LH_4L2 = "OK";
}
