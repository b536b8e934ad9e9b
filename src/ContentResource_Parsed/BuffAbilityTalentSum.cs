/*
 * Gives a talent an additive stat modifier. For a matching hit-data type it writes FactorPct times
 * the amplifier, kept in raw units, into the Data.Stat_type slot, and BuffBase handles duration
 * and teardown.
 */
using UnityEngine;

public class BuffAbilityTalentSum : BuffBase, IAbilitySumControl
{
    private double _amplifier = 1;

    public BuffAbilityTalentSum(
        HitDataBase data,
        CharacterBase caster,
        CharacterBase target,
        string skillName,
        double amplifyingValue = 1)
        : base(data, caster, target, skillName)
    {
        _amplifier = amplifyingValue;
    }

    /// <summary>
    /// Example: FactorPct 10 with amplifier 2 gives 20. A non-matching buffType returns the new
    /// vector untouched.
    /// </summary>
    public AbilityStyleOneBased GetSumValue(HitDataBase.TYPE buffType)
    {
        AbilityStyleOneBased value = new AbilityStyleOneBased(0d);
        if (Data.HitDataType == buffType)
        {
            value[Data.Stat_type] = Data.FactorPct * _amplifier;
        }
        return value;
    }

    protected override string ExtraDebugString()
    {
        return Data.FactorPct.ToString();
    }

    protected override double GetFactorForLifeExtendingComparsion()
    {
        return Data.FactorPct;
    }
}
