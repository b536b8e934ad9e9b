/// <summary>
/// A basic attack's damage: FactorPct percent of the factor owner's Factor_type (the caster's as it was when the hit result was made),
/// times the multiplier, times the caster's critical damage when it rolls a critical; the target's evasion, immunity and defence
/// of the ApplyType then apply (CharacterBase.ApplyDamageExplicitly). The damage dealt counts to the caster's total.
/// </summary>
public class HitResultBasicDamamge : HitResultBase
{
	public HitResultBasicDamamge(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override bool DoApply(CharacterBase caster, CharacterBase target, SkillHitresultUnit srcHitresult, double multiplier)
	{
		if (!base.DoApply(caster, target, srcHitresult, multiplier))
		{
			return false;
		}

		double damage = GetCoefficientResult(_data.Factor_type, _data.Factor_owner, caster, target, _data.FactorPct * 0.01)
						* multiplier
						* GetDamageMultiplier();
		double critical = _casterAbilityBuffer.GetCiriticalMultiplier();

		double appliedDamage = target.ApplyDamageExplicitly(_data.ApplyType, damage * critical, critical > 1d);
		if (appliedDamage > 0d)
		{
			if (caster != null)
			{
				caster.UpdateInjuringDamange(appliedDamage);
			}
			OnDamageApplied(caster, appliedDamage);
		}

		ExecuteAdditionalHitresult(caster, target, srcHitresult, multiplier);
		return true;
	}

	/// <summary>What the damage is multiplied by besides the hit result's own values (a basic attack: nothing).</summary>
	protected virtual double GetDamageMultiplier()
	{
		return 1d;
	}

	protected virtual void OnDamageApplied(CharacterBase caster, double appliedDamage)
	{
	}
}
