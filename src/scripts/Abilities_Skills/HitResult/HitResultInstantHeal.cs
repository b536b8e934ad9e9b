/// <summary>A heal: FactorPct percent of the factor owner's Factor_type, times the multiplier, times the caster's critical damage when it rolls a critical.</summary>
public class HitResultInstantHeal : HitResultBase
{
	public HitResultInstantHeal(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override bool DoApply(CharacterBase caster, CharacterBase target, SkillHitresultUnit srcHitresult, double multiplier)
	{
		if (!base.DoApply(caster, target, srcHitresult, multiplier))
		{
			return false;
		}

		double heal = GetCoefficientResult(_data.Factor_type, _data.Factor_owner, caster, target, _data.FactorPct * 0.01) * multiplier;
		double critical = _casterAbilityBuffer.GetCiriticalMultiplier();
		target.ApplyDamageExplicitly(HitDataBase.APPLY_TYPE.HEAL, heal * critical, critical > 1d);

		ExecuteAdditionalHitresult(caster, target, srcHitresult, multiplier);
		return true;
	}
}
