/*
 * Holds the table-loaded description of one hit result: its chance, its cast condition, effects,
 * status, stat scaling, damage over time, drain, knockback, a multiplier and the ids of further
 * hit results to chain. GenerateHitData fills an instance of a concrete subclass from raw column
 * values and turns the string columns into enums, using NONE when the text is not recognised.
 * Clone makes a separate copy, so talents can change FactorPct, ProbPCT, DurationTime, Force or
 * the cast condition of one use. Each subclass turns its data into a runnable HitResultBase
 * through ToHitResult.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class HitDataBase
{
    /// <summary>
    /// These values are compared with a talent unit's ChangeValueType in ApplyHitresultModifier to
    /// choose which field the talent sets.
    /// </summary>
    private const string FACTOR = "factor";
    private const string FORCE = "force";
    private const string PROB = "prob";
    private const string DURATION_TIME = "duration_time";
    private const string CAST_CONDITION_DETAIL = "cast_condition_detail";

    /// <summary>
    /// Joins the skill name from SetSkillName with the hit result id, so TableId "S1" and
    /// HitResultId "H2" give "S1.H2". Before SetSkillName runs, TableId is empty and the result
    /// starts with a dot.
    /// </summary>
    public string DuplicationPreventID
    {
        get
        {
            return string.Format("{0}.{1}", TableId, HitResultId);
        }
    }

    public string HitResultId;
    public TYPE HitDataType;
    /// <summary>
    /// HitResultBase.ExecuteResult compares this percent with a random roll from 0 to 100 and skips
    /// the candidate when the roll is higher. A value of 100 or more always passes.
    /// </summary>
    public float ProbPCT;
    public float ProbPerLevelPCT;

    public string HitFX;
    public string DurationFxId;

    public CastConditionBase CastCondition;

    //status_data
    public float DurationTime;
    public STATUS_EFFECTS Status_data;

    //stat
    public AbilityEnums.ABILITY Stat_type;

    //ref
    public FACTOR_OWNER Factor_owner;
    public AbilityEnums.ABILITY Factor_type;
    public APPLY_TYPE ApplyType;
    public double FactorPct;

    //dot
    public int Count;
    public float Interval;

    //drain
    public double DrainValue;

    //Force
    public float Force;
    //Angle
    public Vector2 Angle;
    //addition
    public List<string> AdditionHitResultIds = new List<string>();

    //Mastter_Id
    public string MasterHitresult;

    //Multiplier
    public SKILL.CONDITION_TARGET MultiplierConditionTarget;
    /// <summary>
    /// When this is null or a CastConditionNone, the multiplier is 1. Otherwise the multiplier is
    /// the number of characters that satisfy it times MultiplierValue.
    /// </summary>
    public CastConditionBase MultiplierCondition;
    public double MultiplierValue;

    private string TableId = string.Empty;

    /// <summary>
    /// The caster may be null. HitResultBase then uses a default ability set for caster-side
    /// scaling.
    /// </summary>
    public abstract HitResultBase ToHitResult(CharacterBase caster);

    protected HitDataBase()
    {

    }

    public void SetSkillName(string skillName)
    {
        TableId = skillName;
    }

    /// <summary>
    /// Assigns every column to the given instance and returns that same instance, so the caller
    /// chooses the subclass. The five string columns are upper-cased before parsing, so they must
    /// not be null. The additional id list is stored as the given reference.
    /// </summary>
    public static HitDataBase GenerateHitData
    (
        HitDataBase hitDataInstance,
        string hitResultID,
        TYPE hitDataType,
        float probPCT,
        float probPerLevelPCT,
        CastConditionBase castCondition,
        string hitFX,
        string durationFX,
        float duration_time,
        string status_data,
        string stat_type,
        string factor_owner,
        string factor_type,
        double factorPct,
        string applyType,
        int count,
        float interval,
        double drain_value,
        float force,
        Vector2 angle,
        List<string> additionalHitResultID,
        string MasterHitresult,
        SKILL.CONDITION_TARGET multiplierConditionTarget,
        CastConditionBase multiplierCon,
        double multiplierValue
    )
    {
        hitDataInstance.HitResultId = hitResultID;
        hitDataInstance.HitDataType = hitDataType;
        hitDataInstance.ProbPCT = probPCT;
        hitDataInstance.ProbPerLevelPCT = probPerLevelPCT; 
        hitDataInstance.HitFX = hitFX;
        hitDataInstance.DurationFxId = durationFX;
        hitDataInstance.CastCondition = castCondition;
        hitDataInstance.DurationTime = duration_time;
        hitDataInstance.Status_data = EnumUtility.Parse<STATUS_EFFECTS>(status_data.ToUpper(), STATUS_EFFECTS.NONE);
        hitDataInstance.Stat_type = EnumUtility.Parse<AbilityEnums.ABILITY>(stat_type.ToUpper(), AbilityEnums.ABILITY.NONE);
        hitDataInstance.Factor_owner = EnumUtility.Parse<HitDataBase.FACTOR_OWNER>(factor_owner.ToUpper(), HitDataBase.FACTOR_OWNER.NONE);
        hitDataInstance.Factor_type = EnumUtility.Parse<AbilityEnums.ABILITY>(factor_type.ToUpper(), AbilityEnums.ABILITY.NONE);
        hitDataInstance.ApplyType = EnumUtility.Parse<HitDataBase.APPLY_TYPE>(applyType.ToUpper(), HitDataBase.APPLY_TYPE.NONE);
        hitDataInstance.FactorPct = factorPct;
        hitDataInstance.Count = count;
        hitDataInstance.Interval = interval;
        hitDataInstance.DrainValue = drain_value;
        hitDataInstance.Force = force;
        hitDataInstance.Angle = angle;
        hitDataInstance.AdditionHitResultIds = additionalHitResultID;
        hitDataInstance.MasterHitresult = MasterHitresult;
        hitDataInstance.MultiplierConditionTarget = multiplierConditionTarget;
        hitDataInstance.MultiplierCondition = multiplierCon;
        hitDataInstance.MultiplierValue = multiplierValue;

        return hitDataInstance;
    }

    /// <summary>
    /// Starts from a shallow MemberwiseClone, then replaces the members that talents may change.
    /// Both conditions are cloned, and the additional id list is rebuilt, so adding ids to the copy
    /// leaves this list as it was. Null and empty ids are dropped while copying, so ["A", "", "B"]
    /// becomes ["A", "B"].
    /// </summary>
    public HitDataBase Clone()
    {
        HitDataBase ret = MemberwiseClone() as HitDataBase;

        ret.TableId = string.Copy(this.TableId);
        ret.HitResultId = string.Copy(this.HitResultId);
        ret.HitFX = string.Copy(this.HitFX);
        ret.DurationFxId = string.Copy(this.DurationFxId);

        ret.CastCondition = this.CastCondition.Clone();

        //additional
        ret.AdditionHitResultIds = new List<string>();
        for (int i = 0; i < this.AdditionHitResultIds.Count; ++i)
        {
            if (string.IsNullOrEmpty(this.AdditionHitResultIds[i]))
            {
                continue;
            }

            ret.AdditionHitResultIds.Add(string.Copy(this.AdditionHitResultIds[i]));
        }

        //MasterHitresult;
        ret.MasterHitresult = string.Copy(this.MasterHitresult);

        //Multiplier
        ret.MultiplierCondition = this.MultiplierCondition.Clone();
        return ret;
    }

    /// <summary>
    /// Sets one field to the talent's GetIncreasedValue for the level, replacing the old value.
    /// ChangeValueType chooses the field, and a type that matches none of the five constants
    /// changes nothing.
    /// </summary>
    public void ApplyHitresultModifier(CSVData.TalentUnit curTalentUnit, int level)
    {
        switch (curTalentUnit.ChangeValueType)
        {
            case FACTOR: 
                {
                    this.FactorPct = curTalentUnit.GetIncreasedValue(level);
                }
                break;
            case PROB:
                {
                    this.ProbPCT = (float)curTalentUnit.GetIncreasedValue(level);
                }
                break;
            case DURATION_TIME:
                {
                    this.DurationTime = (float)curTalentUnit.GetIncreasedValue(level);
                }
                break;
            case CAST_CONDITION_DETAIL:
                {
                    // The value is passed to the condition itself, which decides how its detail
                    // changes.
                    this.CastCondition.ModifyDetail(curTalentUnit.GetIncreasedValue(level));
                }
                break;

            case FORCE:
                {
                    this.Force  = (float)curTalentUnit.GetIncreasedValue(level);
                }
                break;
        }
    }

    public enum TYPE
    {
        INSDMG_BASIC, INSDMG, INSDRAIN, INSHEAL, DOTDMG, DOTHEAL,
        BUFF_SUM, BUFF_PRODUCT, DEBUFF_SUM, DEBUFF_PRODUCT, BARRIER,
        IMMUNE, T_BUFF_SUM, T_BUFF_PRODUCT, T_DEBUFF_SUM, T_DEBUFF_PRODUCT,
        ENCHANT_BASIC_SEQUENTIAL, STUN, CHARM, SILENCE, KNOCKBACK, BLOW,
        PUSH, UNCONTROLLED,
    }

    public enum FACTOR_OWNER
    {
        SELF,TARGET, NONE,
    }

    public enum APPLY_TYPE
    {
        PHYSICS,
        MAGIC,
        HEAL,
        NONE
    }

}
