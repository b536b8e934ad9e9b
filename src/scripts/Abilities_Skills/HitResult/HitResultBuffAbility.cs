/// <summary>
/// A stat raised (or, for the debuffs, lowered) for DurationTime: Stat_type by FactorPct (a sum) or FactorPct percent (a product), times the multiplier.
/// BUFF_* and DEBUFF_* are the plain ones (BuffBase.GenerateBuff), T_BUFF_* and T_DEBUFF_* the talents' (BuffAbilityTalentSum/Product, DebuffAbilityTalentSum/Product).
/// </summary>
public class HitResultBuffAbility : HitResultBase
{
	public HitResultBuffAbility(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override bool DoApply(CharacterBase caster, CharacterBase target, SkillHitresultUnit srcHitresult, double multiplier)
	{
		if (!base.DoApply(caster, target, srcHitresult, multiplier))
		{
			return false;
		}

		string skillName = srcHitresult != null ? srcHitresult.skillName : string.Empty;
		BuffBase buff;
		switch (_data.HitDataType)
		{
			case HitDataBase.TYPE.T_BUFF_SUM:
				buff = new BuffAbilityTalentSum(_data, caster, target, skillName, multiplier);
				break;
			case HitDataBase.TYPE.T_BUFF_PRODUCT:
				buff = new BuffAbilityTalentProduct(_data, caster, target, skillName, multiplier);
				break;
			case HitDataBase.TYPE.T_DEBUFF_SUM:
				buff = new DebuffAbilityTalentSum(_data, caster, target, skillName, multiplier);
				break;
			case HitDataBase.TYPE.T_DEBUFF_PRODUCT:
				buff = new DebuffAbilityTalentProduct(_data, caster, target, skillName, multiplier);
				break;
			default:
				buff = BuffBase.GenerateBuff(_data, caster, target, skillName, multiplier);
				break;
		}

		if (buff == null)
		{
			return false;
		}
		target.AddBuff(buff);

		ExecuteAdditionalHitresult(caster, target, srcHitresult, multiplier);
		return true;
	}
}
