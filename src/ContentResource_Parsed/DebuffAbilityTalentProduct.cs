using UnityEngine;

public class DebuffAbilityTalentProduct : BuffBase, IAbilityProductControl
{
	private double _amplifier = 1;

	public DebuffAbilityTalentProduct(
		HitDataBase data,
		CharacterBase caster,
		CharacterBase target,
		string skillName,
		double amplifyingValue = 1)
		: base(data, caster, target, skillName)
	{
		_amplifier = amplifyingValue;
	}

	public AbilityStyleZeroBased GetProductValue(HitDataBase.TYPE type)
	{
		AbilityStyleZeroBased value = new AbilityStyleZeroBased(0d);

		if (Data.HitDataType == type)
		{
			value[Data.Stat_type] = Data.FactorPct * 0.01 * _amplifier;
		}
		return value;
	}

	protected override string ExtraDebugString()
	{
		return Data.FactorPct.ToString();
	}

	protected override double GetFactorForLifeExtendingComparsion()
	{
		return Data.FactorPct;
	}
}
