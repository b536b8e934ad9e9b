/// <summary>A talent's debuff (T_DEBUFF_PRODUCT): a plain product debuff that BuffController counts among the talents' ones.</summary>
public class DebuffAbilityTalentProduct : DebuffAbilityProduct
{
	public DebuffAbilityTalentProduct(
		HitDataBase data,
		CharacterBase caster,
		CharacterBase target,
		string skillName,
		double amplifyingValue = 1)
		: base(data, caster, target, skillName, amplifyingValue)
	{
	}
}
