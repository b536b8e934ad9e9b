using System;

/// <summary>The hit result table's STUN: the target does nothing for a while.</summary>
[Serializable]
public class HitDataStun : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultStun(caster, this);
	}
}
