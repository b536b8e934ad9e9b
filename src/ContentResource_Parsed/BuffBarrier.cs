/*
 * Absorbs incoming damage from a remaining barrier pool. Once the pool is spent, it ends its own
 * lifetime, so BuffBase tears it down and DestroyBuff drops the barrier from the controller.
 */
using UnityEngine;

public class BuffBarrier : BuffBase
{
    private double _barrierValue = 0;

    public BuffBarrier(HitDataBase data, CharacterBase caster, CharacterBase target, string skillName, double barrierValue) : base(data, caster, target, skillName)
    {
        this._barrierValue = barrierValue;
    }

    public override void DestroyBuff(CharacterBase target, BuffController targetController)
    {
        base.DestroyBuff(target, targetController);
        targetController.RemoveBarrier(this);
    }

    /// <summary>
    /// Example: with a pool of 100, damage 150 returns 50 overflow and zeroes both the pool and the
    /// duration. Damage 30 leaves 70 and returns 0. Damage of exactly 100 returns 0 but still ends
    /// the buff.
    /// </summary>
    public double ReduceBarrierPoint(double damamge)
    {
        if (_barrierValue - damamge <= 0)
        {
            damamge -= _barrierValue;
            _barrierValue = 0;
            currentDurationTime = 0;
            return damamge;
        }
        else
        {
            _barrierValue -= damamge;
            return 0;
        }
    }

    protected override double GetFactorForLifeExtendingComparsion()
    {
        return _barrierValue;
    }

    protected override string ExtraDebugString()
    {
        return ("잔여실드 : " + this._barrierValue).ToRich(new Color(0.25f, 0.25f, 0));
    }
}
