using System;

/// <summary>The hit result table's INSDMG_BASIC: a basic attack's damage.</summary>
[Serializable]
public class HitDataBasicDamamge : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultBasicDamamge(caster, this);
	}
}
