/// <summary>A talent's debuff (T_DEBUFF_SUM): a plain sum debuff that BuffController counts among the talents' ones.</summary>
public class DebuffAbilityTalentSum : DebuffAbilitySum
{
	public DebuffAbilityTalentSum(
		HitDataBase data,
		CharacterBase caster,
		CharacterBase target,
		string skillName,
		double amplifyingValue = 1)
		: base(data, caster, target, skillName, amplifyingValue)
	{
	}
}
