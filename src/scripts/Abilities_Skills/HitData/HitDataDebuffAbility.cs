using System;

/// <summary>The hit result table's DEBUFF_SUM, DEBUFF_PRODUCT, T_DEBUFF_SUM, T_DEBUFF_PRODUCT: a stat lowered for a while.</summary>
[Serializable]
public class HitDataDebuffAbility : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultDebuffAbility(caster, this);
	}
}
