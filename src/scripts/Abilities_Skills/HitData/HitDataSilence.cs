using System;

/// <summary>The hit result table's SILENCE: the target casts no active skill for a while.</summary>
[Serializable]
public class HitDataSilence : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultSilence(caster, this);
	}
}
