using UnityEngine;

/// <summary>
/// Writes the normal battle's place (stage, step) to PlayerPrefs. While a value is blocked (the rebirth has set the new stage
/// and the old battle is still running behind the fade) the battle's writes to it are ignored.
/// </summary>
public class PlayerPrefsManager : Singleton.Normal<PlayerPrefsManager>
{
	public bool IsBlock_NormalBattleCurrentStage { get; set; }
	public bool IsBlock_NormalBattleCurrentStep { get; set; }

	public void Set_NormalBattleCurrentStage(int stage)
	{
		if (IsBlock_NormalBattleCurrentStage)
			return;
		PlayerPrefs.SetInt(ConstantValue.NormalBattleCurrentStage, stage);
	}

	public void Set_NormalBattleCurrentStep(int step)
	{
		if (IsBlock_NormalBattleCurrentStep)
			return;
		PlayerPrefs.SetInt(ConstantValue.NormalBattleCurrentStep, step);
	}
}
