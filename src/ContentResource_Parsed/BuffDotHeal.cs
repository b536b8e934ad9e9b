/*
 * Heals in fixed ticks over a duration built from Interval times Count. It rolls a critical
 * multiplier for each tick and sends the amount through ApplyDamageExplicitly as a HEAL.
 */
using UnityEngine;

public class BuffDotHeal : BuffBase
{
    private double _dotHealValue = 0;

    private float _nextTickTime = 0;

    private double _criticalRate = 0;

    private double _criticalMultiplierPct = 0;

    public BuffDotHeal(HitDataBase data, CharacterBase caster, CharacterBase target, string skillName, double dotHealValue, double _criticalRate, double _criticalMultiplierPct) : base(data, caster, target, skillName)
    {
        this._dotHealValue = dotHealValue;
        this._criticalRate = _criticalRate;
        this._criticalMultiplierPct = _criticalMultiplierPct;
    }

    public override void ActiveBuff(CharacterBase target, BuffController targetController)
    {
        Data.DurationTime = Data.Interval * Data.Count;
        _nextTickTime = Data.Interval * Data.Count;
    }

    public override void UpdateBuff(CharacterBase target, BuffController targetController, float timeRemaining)
    {
        // The strict comparison skips the first update, where both values equal the full duration,
        // so the first heal lands once time has begun to pass. At most one tick fires per frame.
        if (_nextTickTime > timeRemaining)
        {
            double criticalMultiplier = 1;
            // A _criticalRate of 10 with a _criticalMultiplierPct of 200 means a 10% chance of
            // doubling the heal. The critical flag passed on stays false.
            if (UnityEngine.Random.Range(0f, 1f) <= (_criticalRate * 0.01f))
            {
                criticalMultiplier = (_criticalMultiplierPct * 0.01);
            }
            _nextTickTime -= Data.Interval;
            double applyedDamage
                = target.ApplyDamageExplicitly(
                    HitDataBase.APPLY_TYPE.HEAL
                    , _dotHealValue * criticalMultiplier
                    , false
                    );
        }
    }

    protected override double GetFactorForLifeExtendingComparsion()
    {
        return Data.FactorPct;
    }
}
