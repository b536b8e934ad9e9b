/// <summary>
/// A stat lowered for DurationTime: Stat_type by FactorPct (a sum) or FactorPct percent (a product), times the multiplier.
/// DEBUFF_* are the plain debuffs (DebuffAbilitySum/Product), T_DEBUFF_* the talents' (DebuffAbilityTalentSum/Product).
/// </summary>
public class HitResultDebuffAbility : HitResultBase
{
	public HitResultDebuffAbility(CharacterBase caster, HitDataBase data)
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
		BuffBase debuff;
		switch (_data.HitDataType)
		{
			case HitDataBase.TYPE.T_DEBUFF_SUM:
				debuff = new DebuffAbilityTalentSum(_data, caster, target, skillName, multiplier);
				break;
			case HitDataBase.TYPE.T_DEBUFF_PRODUCT:
				debuff = new DebuffAbilityTalentProduct(_data, caster, target, skillName, multiplier);
				break;
			default:
				debuff = BuffBase.GenerateBuff(_data, caster, target, skillName, multiplier);
				break;
		}

		if (debuff == null)
		{
			return false;
		}
		target.AddBuff(debuff);

		ExecuteAdditionalHitresult(caster, target, srcHitresult, multiplier);
		return true;
	}
}
