using System;

/// <summary>The hit result table's BARRIER: a shield that takes damage in the target's place for a while.</summary>
[Serializable]
public class HitDataBarrier : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultBarrier(caster, this);
	}
}
