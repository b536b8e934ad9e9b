using System;

/// <summary>The hit result table's INSHEAL: a heal.</summary>
[Serializable]
public class HitDataInstantHeal : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultInstantHeal(caster, this);
	}
}
