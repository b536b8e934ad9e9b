using System;

/// <summary>The hit result table's DOTDMG: damage every Interval seconds, Count times.</summary>
[Serializable]
public class HitDataDotDamage : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultDotDamage(caster, this);
	}
}
