using System;

/// <summary>The hit result table's INSDMG: a skill's damage.</summary>
[Serializable]
public class HitDataInstantDamage : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultInstantDamage(caster, this);
	}
}
