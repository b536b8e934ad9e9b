using System;

/// <summary>The hit result table's CHARM: the target walks to the caster, doing nothing else, for a while.</summary>
[Serializable]
public class HitDataCharm : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultCharm(caster, this);
	}
}
