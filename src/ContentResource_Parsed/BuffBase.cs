/*
 * Defines the lifetime every buff shares. GenerateBuff picks a concrete class from the hit-data
 * type, and StartBuffSequence runs a coroutine on the target's BuffController. That coroutine
 * calls ActiveBuff, then UpdateBuff each frame while the duration counts down, then DestroyBuff
 * and RemoveBuff. Subclasses hook into those virtual steps and supply the factor
 * HasBetterContentAlready compares. currentDurationTime is shared state that subclasses and
 * ExtendLife may change mid-run to shorten or lengthen the loop.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Buff label에 따릉 버프 procedure를 제어하는 클래스 입니다.
/// </summary>



public abstract class BuffBase
{
    public int BufferCharacterId;
    public CharacterBase.CHARACTER_TYPE OwnerType;
    public HitDataBase Data { get; private set; }
    public float currentDurationTime { get; protected set; }
    private EffectController fxController;
    public IEnumerator BuffSequenceHandle;

    /// <summary>
    /// Only five types are built here, and IMMUNE ignores the amplifier. Any other type logs an
    /// error and returns null, so callers must handle null.
    /// </summary>
    public static BuffBase GenerateBuff(HitDataBase data, CharacterBase caster, CharacterBase target, string skillName, double amplifier = 1)
    {
        switch (data.HitDataType)
        {
            case HitDataBase.TYPE.BUFF_SUM:
                return new BuffAbilitySum(data, caster, target, skillName, amplifier);

            case HitDataBase.TYPE.BUFF_PRODUCT:
                return new BuffAbilityProduct(data, caster, target, skillName, amplifier);

            case HitDataBase.TYPE.DEBUFF_SUM:
                return new DebuffAbilitySum(data, caster, target, skillName, amplifier);

            case HitDataBase.TYPE.DEBUFF_PRODUCT:
                return new DebuffAbilityProduct(data, caster, target, skillName, amplifier);

            case HitDataBase.TYPE.IMMUNE:
                return new BuffImmune(data, caster, target, skillName);

            default:
                Debug.LogError(data.HitDataType + "type buff isn't implemented");
                return null;
        }
    }

    public void StartBuffSequence(CharacterBase target, BuffController targetController)
    {
        BuffSequenceHandle = BuffSequence(target, targetController);
        targetController.StartCoroutine(BuffSequenceHandle);
    }

    private IEnumerator BuffSequence(CharacterBase target, BuffController targetController)
    {
        // ActiveBuff runs before the duration is read, so subclasses such as the dot buffs can
        // rewrite Data.DurationTime first.
        ActiveBuff(target, targetController);
        currentDurationTime = Data.DurationTime;

        if (!string.IsNullOrEmpty(Data.DurationFxId))
        {
            fxController = EffectManager.CreateEffect(Data.DurationFxId, target);
        }

        // The loop ends once currentDurationTime reaches zero or below, whether through
        // Time.deltaTime or because a subclass or ExtendLife changed it.
        while (currentDurationTime > 0)
        {
            UpdateBuff(target, targetController, currentDurationTime);
            currentDurationTime -= Time.deltaTime;
            yield return null;
        }

        yield return null;

        // DestroyBuff runs first, so subclass teardown happens before the controller removes the
        // buff.
        DestroyBuff(target, targetController);
        targetController.RemoveBuff(this);

    }

    public virtual void ActiveBuff(CharacterBase target, BuffController targetController)
    {

    }

    public virtual void UpdateBuff(CharacterBase target, BuffController targetController, float timeRemaining)
    {

    }

    public virtual void DestroyBuff(CharacterBase target, BuffController targetController)
    {
        if (fxController != null)
        {
            fxController.Remove();
            fxController = null;
        }
    }

    /// <summary>
    /// True only when the existing factor is strictly greater. Equal factors count as not better.
    /// </summary>
    public bool HasBetterContentAlready(BuffBase newBuff)
    {
        return GetFactorForLifeExtendingComparsion() > newBuff.GetFactorForLifeExtendingComparsion();
    }

    public virtual void ExtendLife(float targetTime)
    {
        // Keeps the larger of the remaining time and targetTime: 2 remaining with target 5 gives
        // 5, while 7 remaining stays 7.
        currentDurationTime = currentDurationTime > targetTime ? currentDurationTime : targetTime;
    }

    protected abstract double GetFactorForLifeExtendingComparsion();

    protected virtual string ExtraDebugString()
    {
        return string.Empty;
    }

    public string GetDebugInfo()
    {
        System.Text.StringBuilder buider = new System.Text.StringBuilder();
        // The share of time left, used to tint the remaining-time text from red toward green.
        float timeRatio = (currentDurationTime / Data.DurationTime);
        buider.Append("[");
        buider.Append(this.GetType().ToString());
        buider.Append("]");
        buider.Append(Data.DuplicationPreventID);
        buider.Append(" : ");
        buider.Append(ExtraDebugString());
        buider.Append(" // ");
        buider.Append((currentDurationTime.ToString("f2")).ToRich(LABColor.Lerp(Color.red, Color.green, timeRatio)));
        buider.Append("\n");
        return buider.ToString();
    }

    public BuffBase(HitDataBase data, CharacterBase caster, CharacterBase target, string skillName)
    {
        Data = data;
        Data.SetSkillName(skillName);
        // A null caster marks the buff as system-owned, with int.MaxValue as the caster id.
        OwnerType = (caster == null) ? CharacterBase.CHARACTER_TYPE.SYSTEM : caster.CharacterType;
        BufferCharacterId = (caster == null) ? int.MaxValue : caster.Id;
    }

    public enum BuffState
    {
        ACTIVATED,
        FINISHED
    }

}
