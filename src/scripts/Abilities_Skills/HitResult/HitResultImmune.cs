/// <summary>Immunity to the Status_data flags (BuffImmune) for DurationTime: IMMUNE, and UNCONTROLLED (STATUS_EFFECTS.UNCONTROLLED: every crowd control).</summary>
public class HitResultImmune : HitResultBase
{
	public HitResultImmune(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override bool DoApply(CharacterBase caster, CharacterBase target, SkillHitresultUnit srcHitresult, double multiplier)
	{
		if (!base.DoApply(caster, target, srcHitresult, multiplier))
		{
			return false;
		}

		target.AddBuff(new BuffImmune(_data, caster, target, srcHitresult != null ? srcHitresult.skillName : string.Empty));

		ExecuteAdditionalHitresult(caster, target, srcHitresult, multiplier);
		return true;
	}
}
