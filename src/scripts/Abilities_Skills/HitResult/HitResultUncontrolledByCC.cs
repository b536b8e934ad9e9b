/// <summary>Immunity to crowd control (BuffImmune of Status_data, STATUS_EFFECTS.UNCONTROLLED: every crowd control) for DurationTime.</summary>
public class HitResultUncontrolledByCC : HitResultBase
{
	public HitResultUncontrolledByCC(CharacterBase caster, HitDataBase data)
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
