/// <summary>Enchanted basic attacks (BuffEnchantBasicAttack): the target's next Count (times the multiplier) basic attacks are its enchanted ones, within DurationTime.</summary>
public class HitResultEnchantBasicAttack : HitResultBase
{
	public HitResultEnchantBasicAttack(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override bool DoApply(CharacterBase caster, CharacterBase target, SkillHitresultUnit srcHitresult, double multiplier)
	{
		if (!base.DoApply(caster, target, srcHitresult, multiplier))
		{
			return false;
		}

		target.AddBuff(new BuffEnchantBasicAttack(_data, caster, target, srcHitresult != null ? srcHitresult.skillName : string.Empty, multiplier));

		ExecuteAdditionalHitresult(caster, target, srcHitresult, multiplier);
		return true;
	}
}
