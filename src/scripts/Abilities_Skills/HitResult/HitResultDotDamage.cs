/// <summary>Damage over time (BuffDotDamage): each tick FactorPct percent of the factor owner's Factor_type, times the multiplier, with the caster's critical chance and damage.</summary>
public class HitResultDotDamage : HitResultBase
{
	public HitResultDotDamage(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override bool DoApply(CharacterBase caster, CharacterBase target, SkillHitresultUnit srcHitresult, double multiplier)
	{
		if (!base.DoApply(caster, target, srcHitresult, multiplier))
		{
			return false;
		}

		double tickDamage = GetCoefficientResult(_data.Factor_type, _data.Factor_owner, caster, target, _data.FactorPct * 0.01) * multiplier;
		target.AddBuff(new BuffDotDamage(
			_data,
			caster,
			target,
			srcHitresult != null ? srcHitresult.skillName : string.Empty,
			tickDamage,
			_casterAbilityBuffer[AbilityEnums.ABILITY.CRITCHANCE],
			_casterAbilityBuffer[AbilityEnums.ABILITY.CRITDMG]));

		ExecuteAdditionalHitresult(caster, target, srcHitresult, multiplier);
		return true;
	}
}
