/*
 * Deals damage in fixed ticks. Activation turns Interval and Count into the total duration, and
 * each frame a tick fires once the remaining time falls to the next tick mark. A tick may be a
 * critical hit, and the caster is credited with damage actually applied.
 */
using UnityEngine;

public class BuffDotDamage : BuffBase
{
    private double dotDamangeValue = 0;
    private float nextTickTime = 0;

    private double criticalRate = 0;
    private double criticalMultiplierPct = 0;

    private CharacterBase caster;

    public BuffDotDamage(HitDataBase data, CharacterBase caster, CharacterBase target, string skillName, double dotDamageValue, double _criticalRate, double _criticalMultiplierPct) : base(data, caster, target, skillName)
    {
        this.dotDamangeValue = dotDamageValue;
        this.criticalRate = _criticalRate;
        this.criticalMultiplierPct = _criticalMultiplierPct;
        this.caster = caster;
    }

    public override void ActiveBuff(CharacterBase target, BuffController targetController)
    {
        // Example: Interval 0.5 and Count 4 give a 2-second duration. The first tick fires on the
        // first update, because nextTickTime equals the remaining time, then at 1.5, 1.0 and 0.5:
        // four ticks, at most one per frame.
        Data.DurationTime = Data.Interval * Data.Count;
        nextTickTime = Data.Interval * Data.Count;
    }

    public override void UpdateBuff(CharacterBase target, BuffController targetController, float timeRemaining)
    {
        if (nextTickTime >= timeRemaining)
        {
            bool isCritical = false;
            double criticalMultiplier = 1;
            // criticalRate is a percent chance and criticalMultiplierPct a percent multiplier: 25
            // and 150 mean a 25% chance of dealing 1.5x damage.
            if (UnityEngine.Random.Range(0f, 1f) <= (criticalRate * 0.01f))
            {
                criticalMultiplier = (criticalMultiplierPct * 0.01);
                isCritical = true;
            }

            nextTickTime -= Data.Interval;
            double applyedDamage
                = target.ApplyDamageExplicitly(
                    Data.ApplyType
                    , dotDamangeValue * criticalMultiplier
                    , isCritical
                    );
            if (applyedDamage > 0)
            {
                caster.UpdateInjuringDamange(applyedDamage);
            }

        }
    }

    protected override double GetFactorForLifeExtendingComparsion()
    {
        return Data.FactorPct;
    }
}
