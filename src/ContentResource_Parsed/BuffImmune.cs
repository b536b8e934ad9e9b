/*
 * Grants immunity to the Data.Status_data flags on the target's status controller when activated,
 * and clears those same flags when destroyed. No amplifier applies.
 */
using UnityEngine;

public class BuffImmune : BuffBase
{
    public BuffImmune(HitDataBase data, CharacterBase caster, CharacterBase target, string skillName) : base(data, caster, target, skillName)
    {
    }

    public override void ActiveBuff(CharacterBase target, BuffController targetController)
    {
        // The flags are ORed in, so they add to any immunity already marked.
        target.statusController.MarkImmune(Data.Status_data);
    }

    public override void DestroyBuff(CharacterBase target, BuffController targetController)
    {
        base.DestroyBuff(target, targetController);
        target.statusController.UnmarkImmune(Data.Status_data);
    }

    protected override double GetFactorForLifeExtendingComparsion()
    {
        return Data.FactorPct;
    }
}
