using System;

/// <summary>The hit result table's ENCHANT_BASIC_SEQUENTIAL: the next basic attacks are enchanted ones.</summary>
[Serializable]
public class HitDataEnchantBasicAttack : HitDataBase
{
	public override HitResultBase ToHitResult(CharacterBase caster)
	{
		return new HitResultEnchantBasicAttack(caster, this);
	}
}
