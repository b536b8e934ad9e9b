/// <summary>Immunity to the Status_data flags (BuffImmune) for DurationTime.</summary>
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

		BuffBase buff = BuffBase.GenerateBuff(_data, caster, target, srcHitresult != null ? srcHitresult.skillName : string.Empty);
		if (buff == null)
		{
			return false;
		}
		target.AddBuff(buff);

		ExecuteAdditionalHitresult(caster, target, srcHitresult, multiplier);
		return true;
	}
}
