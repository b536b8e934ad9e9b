/*
 * Grants a number of enchanted basic attacks. While active, it registers itself as a
 * skill-controller tweaker and grants push immunity. SkillController calls EnchantUsed each time
 * it spends a charge, and the buff ends when the charges run out.
 */
using UnityEngine;

/// <summary>
/// 3. 버프 타입 - 평타계열
/// 평타에 별도 로직을 적용하기 위한 버프 분기입니다.
/// </summary>

public class BuffEnchantBasicAttack : BuffBase, ISkillControllerTweaker, IEnchantBasicAttack
{
    int remainBuffCount = 0;

    public BuffEnchantBasicAttack(HitDataBase data, CharacterBase caster, CharacterBase target, string skillName, double multiplier) : base(data, caster, target, skillName)
    {
        // The starting charge count is Data.Count times the multiplier after ToIntSafe.
        remainBuffCount = data.Count * multiplier.ToIntSafe();
    }

    public override void ActiveBuff(CharacterBase target, BuffController targetController)
    {
        target.statusController.MarkImmune(STATUS_EFFECTS.PUSH);

        target.skillController.SetSkillControllerTweaker(this);
    }

    public override void DestroyBuff(CharacterBase target, BuffController targetController)
    {
        base.DestroyBuff(target, targetController);
        target.statusController.UnmarkImmune(STATUS_EFFECTS.PUSH);
        target.skillController.RemoveSkillControllerTweaker(this);
    }

    public override void ExtendLife(float targetTime)
    {
        base.ExtendLife(targetTime);
        // Refreshing refills the charges to Data.Count, without the constructor's multiplier.
        remainBuffCount = Data.Count;
    }

    public void EnchantUsed()
    {
        remainBuffCount--;
        // Zero duration makes BuffBase end the loop on the next frame, and its DestroyBuff then
        // removes the immunity and the tweaker.
        if (remainBuffCount < 1)
        {
            currentDurationTime = 0;
        }
    }

    public string DebugTweaker()
    {
        return "평타강화 : " + remainBuffCount + "/" + Data.Count;
    }

    protected override double GetFactorForLifeExtendingComparsion()
    {
        return Data.FactorPct;
    }
}
