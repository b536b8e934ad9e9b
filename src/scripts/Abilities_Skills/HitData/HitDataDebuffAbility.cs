using System;

/// <summary>The hit result table's DEBUFF_SUM, DEBUFF_PRODUCT, T_DEBUFF_SUM, T_DEBUFF_PRODUCT: a stat lowered for a while (made as the buffs').</summary>
[Serializable]
public class HitDataDebuffAbility : HitDataBuffAbility
{
}
