using System;

/// <summary>The hit result table's BUFF_SUM, BUFF_PRODUCT, T_BUFF_SUM, T_BUFF_PRODUCT: a stat raised for a while.</summary>
[Serializable]
public class HitDataBuffAbility : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultBuffAbility(caster, this);
	}
}
