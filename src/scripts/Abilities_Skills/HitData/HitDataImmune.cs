using System;

/// <summary>The hit result table's IMMUNE: immunity to the status for a while.</summary>
[Serializable]
public class HitDataImmune : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultImmune(caster, this);
	}
}
