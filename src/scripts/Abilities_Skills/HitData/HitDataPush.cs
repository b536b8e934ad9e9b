using System;

/// <summary>The hit result table's PUSH: the target is pushed away from the caster.</summary>
[Serializable]
public class HitDataPush : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultPush(caster, this);
	}
}
