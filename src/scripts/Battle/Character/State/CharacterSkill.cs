/*
 * Runs one skill of a character. The constructor builds the hit result units and a cooldown timer.
 * ExecuteSkill resets the skill and starts one coroutine per unit, which fires that unit after its
 * frame delay. It also starts an animation coroutine that waits for the animation plus a delay,
 * restarts the cooldown and returns the caster to IDLE. CancleSkill stops these coroutines early.
 * Effects spawned during the cast are collected so that a reset or a cancel can kill them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using ER.ScriptWizard;

[Serializable]
public class CharacterSkill
{
    public CSVData.SkillData SkillData
    {
        get;
        private set;
    }

    public CoolTimer CoolTimer
    {
        get;
        private set;
    }


    public List<SkillHitresultUnit> HitResultUnits
    {
        get;
        private set;
    }

    /// <summary>
    /// The attack speed of the current cast, used for effects spawned from animation events.
    /// </summary>
    private float _aniSpeed = 0.0f;
    private CharacterBase _owner = null;
    private IEnumerator _skillAnimationSequence = null;
    /// <summary>
    /// Set once any unit has fired. CancleSkill reads it to decide whether to restart the cooldown.
    /// </summary>
    private bool _isSkillExecuted = false;
    private int _spineAnimationIndex = 0;
    /// <summary>
    /// Gives the effect id for the next spawn_effect event, or an empty string when the array is
    /// missing or used up.
    /// </summary>
    private string SpineAnimationIndex
    {
        get
        {
            if(SkillData.SpineEventfx == null || _spineAnimationIndex >= SkillData.SpineEventfx.Length)
            {
                return string.Empty;
            }

            return SkillData.SpineEventfx[_spineAnimationIndex];
        }
    }

    private List<EffectController> _skillEffects = new List<EffectController>();
    private List<IEnumerator> _skillUnitSequences = new List<IEnumerator>();

    public CharacterSkill(CharacterBase caster, CSVData.SkillData data)
    {
        SkillData = data;
        HitResultUnits = data.CreateSkillUnit(caster);
        _owner = caster;

        // When Coolingbegin is true the skill starts on cooldown; otherwise it can be used at
        // once.
        CoolTimer = CoolTimer.CreateCoolTimer<GameCoolTimer>(SkillData.Cooldown, false);
        if(SkillData.Coolingbegin)
        {
            CoolTimer.RestartCooltime();
        }
        else
        {
            CoolTimer.SetCoolFinished();
        }
    }

    public void ResetSkill()
    {
        _spineAnimationIndex = 0;
        _isSkillExecuted = false;
        EffectController.KillEffect(_skillEffects);
    }

    /// <summary>
    /// Stops the animation coroutine and all unit coroutines; a unit that already fired keeps its
    /// effect. The cooldown restarts on request or when a unit has already fired, so a cancel
    /// before any hit leaves the skill ready. StopCoroutine only stops routines started on the same
    /// MonoBehaviour, so this must be the controller that started them.
    /// </summary>
    public void CancleSkill(CharacterBase caster, SkillController executerController, bool wantInterruptCooltime)
    {
        if(_skillAnimationSequence != null)
        {
            executerController.StopCoroutine(_skillAnimationSequence);
            _skillAnimationSequence = null;
        }

        for (int i = 0; i < _skillUnitSequences.Count; ++i)
        {
            executerController.StopCoroutine(_skillUnitSequences[i]);
        }
        _skillUnitSequences.Clear();

        caster.RemoveAnimationEvent(AnimationEventCalled);

        if (wantInterruptCooltime || _isSkillExecuted)
        {
            CoolTimer.RestartCooltime();
        }

        EffectController.KillEffect(_skillEffects);

        executerController.ReleaseSkill(this);
    }

    /// <summary>
    /// Attack speed scales the animation, and both the unit fire delays and the total cast time are
    /// divided by it.
    /// </summary>
    public CharacterSkill ExecuteSkill(CharacterBase caster, SkillController casterController, float attackSpeed)
    {
        _aniSpeed = attackSpeed;
        ResetSkill();

        caster.SetAnimationTimeScale(attackSpeed);
        for (int i = 0; i < HitResultUnits.Count; ++i)
        {
            _skillUnitSequences.Add(ExecuteHitresultUnitSequence(caster, HitResultUnits[i], attackSpeed));
            casterController.StartCoroutine(_skillUnitSequences.Last());
        }
        _skillAnimationSequence = ExecuteSkillAnimationSequence(caster, casterController, attackSpeed, SkillData.Delaytime);
        casterController.StartCoroutine(_skillAnimationSequence);

        return this;
    }

    IEnumerator ExecuteSkillAnimationSequence(CharacterBase caster, SkillController casterController, float attackSpeed, float delayAfterAnimation)
    {
        caster.SetAnimation(SkillData.AnimationName, false);
        caster.AddAnimationEvent(AnimationEventCalled);

        //스킬 시작시점에 따른 VFX 재생
        _skillEffects.AddSafe(EffectManager.CreateEffect(SkillData.Beginfx, caster, attackSpeed));

        // Example: a 1.2 s animation with a 0.3 s delay at attack speed 1.5 lasts (1.2 + 0.3) /
        // 1.5 = 1.0 s.
        float duration = (caster.GetCurrentAnimationEndTime() + delayAfterAnimation) / attackSpeed;
        yield return new WaitForSeconds(duration);

        //스킬 종료시점에 따른 VFX 재생
        _skillEffects.AddSafe(EffectManager.CreateEffect(SkillData.Endfx, caster));

        // The cooldown counts from the end of the cast.
        CoolTimer.RestartCooltime();

        // Removes the handler before the state change, so later animations no longer call it.
        caster.RemoveAnimationEvent(AnimationEventCalled);
        caster.SetState(CharacterState.STATE_TYPE.IDLE);

        casterController.ReleaseSkill(this);
    }

    IEnumerator ExecuteHitresultUnitSequence(CharacterBase caster, SkillHitresultUnit unit, float skillSpeed)
    {
        // Fireframes counts animation keyframes, converted to seconds and divided by speed. Units
        // with the same count fire together.
        yield return new WaitForSeconds(unit.Fireframes * ConstantValue.SecondPerAnimationKeyframe / skillSpeed);
        _isSkillExecuted = true;
        ExecuteHitresultUnit(caster, unit);
    }

    /// <summary>
    /// Finds targets that match the unit's apply conditions; with none, neither the hit result nor
    /// the projectile runs. A unit may have a hit result, a projectile or both, and each is skipped
    /// when its lookup returns null.
    /// </summary>
    public void ExecuteHitresultUnit(CharacterBase caster, SkillHitresultUnit unit)
    {
        var satisfactionCharacters = BattleManager.Instance.GetSatisfacations(
                                    caster,
                                    unit.ApplyConditions,
                                    null
                                    );

        if(satisfactionCharacters.Count < 1)
        {
            return;
        }

        //HitResult Base - Target type
        HitDataBase data = GameDataManager.Instance.CloneHitResult(unit.HitresultId);
        if(data != null)
        {
            HitResultBase hitResult = data.ToHitResult(caster);
            if (null != hitResult)
            {
                // Talents are applied before execution, so ids they add and values they change
                // apply to this cast.
                hitResult.ApplyTalent(unit);
                hitResult.ExecuteResult(caster, satisfactionCharacters, unit);
            }
        }

        //Projectile Type
        CSVData.ProjectileData projectileData = CSVData.Instance.GetProjectileData(unit.ProjectileId);
        if(null != projectileData)
        {
            ProjectileManager.Instance.SpawnProjectile(projectileData, caster, satisfactionCharacters, unit);
        }
    }

    public bool IsCoolEnded
    {
        get
        {
            return CoolTimer.IsCooltimeEnd;
        }
    }
    /// <summary>
    /// Collects the characters that match the enemy-reaching condition, then checks the skill
    /// condition against that list.
    /// </summary>
    public bool CheckAvailableActiveSkill(CharacterBase caster)
    {
        List<CharacterBase> enemies = BattleManager.Instance.GetSatisfacations(caster, SkillData.ConditionEnemyReaching, null);
        bool check = BattleManager.Instance.CheckSatisfacation(caster, SkillData.ConditionSkillChecker, enemies);
        return check;
    }
    /// <summary>
    /// Handles only spawn_effect events. Each one spawns the next configured effect at the cast
    /// speed and advances the index, which ResetSkill sets back to 0.
    /// </summary>
    public void AnimationEventCalled(Spine.TrackEntry entry, Spine.Event e)
    {
        if(e.Data.Name == "spawn_effect")
        {
            _skillEffects.AddSafe(EffectManager.CreateEffect(SpineAnimationIndex, _owner, _aniSpeed));
            ++_spineAnimationIndex;
        }
    }

    /// <summary>
    /// Lists units with no hit result id by their projectile id and the rest by hit result id. Each
    /// unit line is followed by its talents' texts.
    /// </summary>
    public string DebugText()
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < HitResultUnits.Count; ++i)
        {
            if (string.IsNullOrEmpty(HitResultUnits[i].HitresultId))
            {
                sb.Append("   [T]PJ : ".ToRich(new Color(0.4f, 0.1f, 0.0f)) + HitResultUnits[i].ProjectileId + "\n");

                HitResultUnits[i].Linkers.ForEach(elem =>
                {
                    sb.Append("     " + elem.GetDebugText() + "\n" );
                });
                HitResultUnits[i].Moders.ForEach(elem =>
                {
                    sb.Append("     " + elem.GetDebugText() + "\n");
                });
            }
            else
            {
                sb.Append("   [T]HR : ".ToRich(new Color(0.1f, 0.4f, 0.0f)) + HitResultUnits[i].HitresultId + "\n");

                HitResultUnits[i].Linkers.ForEach(elem =>
                {
                    sb.Append("     " + elem.GetDebugText() + "\n" );
                });
                HitResultUnits[i].Moders.ForEach(elem =>
                {
                    sb.Append("     " + elem.GetDebugText() + "\n");
                });
            }
        }

        return sb.ToString();
    }
}
