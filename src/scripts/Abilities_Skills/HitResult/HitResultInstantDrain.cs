/// <summary>A skill's damage of which DrainValue percent (of the damage dealt) heals the caster, while it lives.</summary>
public class HitResultInstantDrain : HitResultInstantDamage
{
	public HitResultInstantDrain(CharacterBase caster, HitDataBase data)
		: base(caster, data)
	{
	}

	protected override void OnDamageApplied(CharacterBase caster, double appliedDamage)
	{
		if (caster == null || caster.GetCharacterIsDead())
		{
			return;
		}

		double drained = appliedDamage * _data.DrainValue * 0.01;
		if (drained > 0d)
		{
			caster.ApplyDamageExplicitly(HitDataBase.APPLY_TYPE.HEAL, drained, false);
		}
	}
}
