using UnityEngine;

public class DebuffAbilityTalentSum : BuffBase, IAbilitySumControl
{
	private double _amplifier = 1;

	public DebuffAbilityTalentSum(
		HitDataBase data,
		CharacterBase caster,
		CharacterBase target,
		string skillName,
		double amplifyingValue = 1)
		: base(data, caster, target, skillName)
	{
		_amplifier = amplifyingValue;
	}

	public AbilityStyleOneBased GetSumValue(HitDataBase.TYPE type)
	{
		AbilityStyleOneBased value = new AbilityStyleOneBased(0d);
		if (Data.HitDataType == type)
		{
			value[Data.Stat_type] = Data.FactorPct * _amplifier;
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
