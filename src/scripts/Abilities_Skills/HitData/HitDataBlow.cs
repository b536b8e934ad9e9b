using System;

/// <summary>The hit result table's BLOW: the target is thrown up and does nothing until it lands.</summary>
[Serializable]
public class HitDataBlow : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultBlow(caster, this);
	}
}
