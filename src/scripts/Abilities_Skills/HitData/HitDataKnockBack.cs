using System;

/// <summary>The hit result table's KNOCKBACK: the target is thrown away from the caster and does nothing until it lands.</summary>
[Serializable]
public class HitDataKnockBack : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultKnockBack(caster, this);
	}
}
