/// <summary>A shield (BuffBarrier) of FactorPct percent of the factor owner's Factor_type, times the multiplier, for DurationTime.</summary>
public class HitResultBarrier : HitResultBase
{
	public HitResultBarrier(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override bool DoApply(CharacterBase caster, CharacterBase target, SkillHitresultUnit srcHitresult, double multiplier)
	{
		if (!base.DoApply(caster, target, srcHitresult, multiplier))
		{
			return false;
		}

		double barrierValue = GetCoefficientResult(_data.Factor_type, _data.Factor_owner, caster, target, _data.FactorPct * 0.01) * multiplier;
		target.AddBarrier(new BuffBarrier(_data, caster, target, srcHitresult != null ? srcHitresult.skillName : string.Empty, barrierValue));

		ExecuteAdditionalHitresult(caster, target, srcHitresult, multiplier);
		return true;
	}
}
