/// <summary>A heal over time (BuffDotHeal): each tick FactorPct percent of the factor owner's Factor_type, times the multiplier, with the caster's critical chance and damage.</summary>
public class HitResultDotHeal : HitResultBase
{
	public HitResultDotHeal(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override bool DoApply(CharacterBase caster, CharacterBase target, SkillHitresultUnit srcHitresult, double multiplier)
	{
		if (!base.DoApply(caster, target, srcHitresult, multiplier))
		{
			return false;
		}

		double tickHeal = GetCoefficientResult(_data.Factor_type, _data.Factor_owner, caster, target, _data.FactorPct * 0.01) * multiplier;
		target.AddBuff(new BuffDotHeal(
			_data,
			caster,
			target,
			srcHitresult != null ? srcHitresult.skillName : string.Empty,
			tickHeal,
			_casterAbilityBuffer[AbilityEnums.ABILITY.CRITCHANCE],
			_casterAbilityBuffer[AbilityEnums.ABILITY.CRITDMG]));

		ExecuteAdditionalHitresult(caster, target, srcHitresult, multiplier);
		return true;
	}
}
