using System;

/// <summary>The hit result table's INSDRAIN: a skill's damage, part of which heals the caster.</summary>
[Serializable]
public class HitDataInstantDrain : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultInstantDrain(caster, this);
	}
}
