/// <summary>A skill's damage: a basic attack's, times the caster's SKILL_DMG.</summary>
public class HitResultInstantDamage : HitResultBasicDamamge
{
	public HitResultInstantDamage(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override double GetDamageMultiplier()
	{
		return _casterAbilityBuffer[AbilityEnums.ABILITY.SKILL_DMG];
	}
}
