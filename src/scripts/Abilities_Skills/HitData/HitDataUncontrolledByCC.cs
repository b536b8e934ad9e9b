using System;

/// <summary>The hit result table's UNCONTROLLED: immunity to every crowd control for a while.</summary>
[Serializable]
public class HitDataUncontrolledByCC : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultUncontrolledByCC(caster, this);
	}
}
