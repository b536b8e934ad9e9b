using System;

/// <summary>The hit result table's DOTHEAL: a heal every Interval seconds, Count times.</summary>
[Serializable]
public class HitDataDotHeal : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultDotHeal(caster, this);
	}
}
