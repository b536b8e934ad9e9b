/*
 * Runs a hit result built from HitDataBase against characters. The constructor keeps the caster's
 * ability data for caster-side scaling. ExecuteResult rolls the chance and checks the cast
 * condition for each candidate, then calls the overridable DoApply with a multiplier. ApplyTalent
 * must run first so that talent changes to the data take effect. Subclasses call
 * ExecuteAdditionalHitresult to chain further hit results onto the same target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HitData를 통해 생성된 HitResult의 실행부
/// </summary>
public abstract class HitResultBase
{
    protected HitResultBase(CharacterBase caster, HitDataBase data)
    {
        _data = data;
        if(caster != null)
        {
            _casterAbilityBuffer = caster.abilityController.CopyAbilityData();
        }
        else
        {
            // With no caster, SELF-based coefficients read a default ability set.
            _casterAbilityBuffer = new AbilityStyleOneBased();
        }
    }

    public void ExecuteResult(CharacterBase caster, List<CharacterBase> candidates, SkillHitresultUnit srcHitresult)
    {
        for (int idx = 0; idx < candidates.Count; ++idx)
        {
            // The chance is rolled separately for each candidate. With ProbPCT 30 and four
            // candidates, each one has its own 30% chance.
            if(_data.ProbPCT < UnityEngine.Random.Range(0.0f, 100.0f))
            {
                continue;
            }

            if(_data.CastCondition.Check(caster, candidates[idx], candidates) == false)
            {
                continue;
            }

           // GetMultiplier queries the battle again for every candidate that passes.
           DoApply(caster, candidates[idx], srcHitresult, GetMultiplier(caster));
        }
    }

    /// <summary>
    /// Clones each non-empty additional id, builds it with the same caster and gives it
    /// srcHitresult's talents. It then checks the result against this one target only and applies
    /// it with the parent's multiplier. These chained results get no chance roll.
    /// </summary>
    protected void ExecuteAdditionalHitresult(CharacterBase caster, CharacterBase target, SkillHitresultUnit srcHitresult, double multiplier)
    {
        for (int i = 0; i < _data.AdditionHitResultIds.Count; ++i)
        {
            if (string.IsNullOrEmpty(_data.AdditionHitResultIds[i]))
            {
                continue;
            }

            HitResultBase hitResultBase = GameDataManager.Instance.CloneHitResult(_data.AdditionHitResultIds[i]).ToHitResult(caster);
            hitResultBase.ApplyTalent(srcHitresult);

            if (hitResultBase._data.CastCondition.Check(caster, target) == false)
            {
                continue;
            }

            hitResultBase.DoApply(caster, target, srcHitresult, multiplier);
        }
    }

    /// <summary>
    /// Returns false for a null or dead target; otherwise it spawns the hit effect and returns
    /// true. Overrides can use the result to skip their own effect.
    /// </summary>
    protected virtual bool DoApply(CharacterBase caster, CharacterBase target, SkillHitresultUnit srcHitresult, double multiplier)
    {
        if (target == null || target.GetCharacterIsDead())
        {
            return false;
        }

        EffectManager.CreateEffect(_data.HitFX, target);
        return true;
    }


    //  [계수 반환]
    protected double GetCoefficientResult(AbilityEnums.ABILITY factor_type, HitDataBase.FACTOR_OWNER main_agent, CharacterBase caster, CharacterBase target, double factor)
    {
        double ret = 0.0;
        if (HitDataBase.FACTOR_OWNER.SELF == main_agent)
        {
            switch (factor_type)
            {
                case AbilityEnums.ABILITY.ATK:
                    ret = _casterAbilityBuffer[AbilityEnums.ABILITY.ATK] * factor;
                    break;

                case AbilityEnums.ABILITY.HP:
                    ret = _casterAbilityBuffer[AbilityEnums.ABILITY.HP] * factor;
                    break;
            }
        }
        else if (HitDataBase.FACTOR_OWNER.TARGET == main_agent)
        {
            switch (factor_type)
            {
                case AbilityEnums.ABILITY.ATK:
                    ret = factor * target.abilityController[AbilityEnums.ABILITY.ATK];
                    break;
                case AbilityEnums.ABILITY.HP:
                    ret = factor * target.abilityController[AbilityEnums.ABILITY.HP];
                    break;
            }
        }
        else
        {
            Debug.LogError("Target must be selected");
        }

        return ret;
    }
    #region Multiplier
    /// <summary>
    /// Returns 1 when no multiplier condition is set. Otherwise it multiplies the number of
    /// satisfying characters by MultiplierValue: 3 matches with value 0.2 give 0.6, and no matches
    /// give 0.
    /// </summary>
    double GetMultiplier(CharacterBase caster)
    {
        if(_data.MultiplierCondition == null || _data.MultiplierCondition is CastConditionNone)
        {
            return 1.0;
        }

        CharacterBase.PartyTag partyTag = null == caster ? CharacterBase.PartyTag.EVERY : caster.GetTeam();
        var satisfactionCharacters = BattleManager.Instance.GetSatisfacations(
                                    caster,
                                    _data.MultiplierCondition,
                                    null
                                    );
        return satisfactionCharacters.Count * _data.MultiplierValue;
    }
    #endregion

    /// <summary>
    /// Linkers run before moders, so the moders see any ids the linkers added to the data.
    /// </summary>
    public void ApplyTalent(SkillHitresultUnit unit)
    {
        unit.Linkers.ForEach(elem =>
        {
            elem.Apply(_data);
        });

        unit.Moders.ForEach(elem =>
        {
            elem.Apply(_data);
        });
    }

    protected AbilityStyleBase _casterAbilityBuffer;
    protected HitDataBase _data = null;
}
