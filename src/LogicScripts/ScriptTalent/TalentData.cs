/*
 * Holds one owned talent's id, level and selection flag, and derives its costs, label and display
 * values from the talent table row fetched through the CSVData singleton. TalentHolder turns a row
 * and a level into effect objects, one per recognized ModifyType entry, then sorts them into lists
 * by the interface each implements. ExtractTalentInterface merges one such list across many
 * holders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Boomlagoon.JSON;
using ER.ScriptWizard;

public class TalentData
{
    /// <summary>
    /// Key names in the JSON record read by the second constructor.
    /// </summary>
    private const string ID = "id";
    private const string IS_SELECTED = "is_selected";
    private const string LEVEL = "level";

    public int Id { get; private set; }
    public bool IsSelected { get; set; }
    public int Level { get; private set; }
    /// <summary>
    /// Looked up from the singleton on every access, not cached.
    /// </summary>
    public CSVData.CSVTalent TableData
    {
        get { return Singleton.Normal<CSVData>.Instance.GetTalentData(Id); }
    }

    public TalentData(int key, int talentLevel, bool isSelected)
    {
        Level = talentLevel;
        Id = key;
        IsSelected = isSelected;
    }
    /// <summary>
    /// A present is_selected key wins; the isSelected argument is only the fallback when the key is
    /// absent.
    /// </summary>
    public TalentData(JSONObject json, bool isSelected = false)
    {
        Id = Convert.ToInt32(json.GetNumber(TalentData.ID));
        Level = Convert.ToInt32(json.GetNumber(TalentData.LEVEL));
        if (json.ContainsKey(TalentData.IS_SELECTED))
        {
            IsSelected = json.GetBoolean(TalentData.IS_SELECTED);
        }
        else
        {
            IsSelected = isSelected;
        }
    }

    /// <summary>
    /// Levels divisible by 5, including 0, use CostTypePerLv5: level 10 gets it, while level 7 gets
    /// CostType.
    /// </summary>
    public COST_TYPE GetCostType()
    {
        return (Level % 5 == 0) ? TableData.CostTypePerLv5 : TableData.CostType;
    }

    /// <summary>
    /// Compares the CharacterGroup of both talents' table rows.
    /// </summary>
    internal bool IsSameGroup(TalentData newTalent)
    {
        return Singleton.Normal<CSVData>.Instance.GetTalentData(Id).CharacterGroup ==
               Singleton.Normal<CSVData>.Instance.GetTalentData(newTalent.Id).CharacterGroup;
    }

    /// <summary>
    /// Level 10 calls GetTalentHurdleCost(2), using level/5, while level 7 calls
    /// GetTalentPlainCost(7); the cost is then rounded up.
    /// </summary>
    public double GetTalentEnchantCost()
    {
        var remain = Level % 5;
        double cost = (remain == 0)
            ? TableData.GetTalentHurdleCost(Level / 5)
            : TableData.GetTalentPlainCost(Level);
        return Math.Ceiling(cost);
    }
    public double GetTalentOpenCost()
    {
        return Math.Round((double)TableData.OpenCostAmount);
    }

    /// <summary>
    /// Builds a new holder on each call.
    /// </summary>
    public TalentHolder ToTalentHolder()
    {
        return new TalentHolder(TableData, Level);
    }

    /// <summary>
    /// Evaluates units at Level + offset, so Level 4 with offset 1 gives level-5 values; units with
    /// an empty ChangeValueType are skipped, so the array can be shorter than the unit list.
    /// </summary>
    public string[] GetTalentDetailStringSet(int offset)
    {
        List<string> result = new List<string>();
        List<CSVData.TalentUnit> units = TableData.TalentUnits;
        for (int i = 0; i < units.Count; i++)
        {
            if (string.IsNullOrEmpty(units[i].ChangeValueType))
                continue;
            result.Add(units[i].GetIncreasedValue(this.Level + offset).ToString("f2"));
        }
        return result.ToArray();
    }

    /// <summary>
    /// Exactly MaxLevel shows MAX; any other level shows as, for example, Lv.7.
    /// </summary>
    public string GetLevelString()
    {
        if (Level == TableData.MaxLevel)
        {
            return "MAX";
        }

        return "Lv." + Level;
    }

    /// <summary>
    /// GEM prints as a plain integer via MathExt.ToIntSafe; other cost types use ToBigNum.
    /// </summary>
    public static string GetFormalOpenCostBigNum(double value, COST_TYPE type)
    {
        if (type == COST_TYPE.GEM)
            return MathExt.ToIntSafe(value).ToString();

        return value.ToBigNum();
    }
}
/// <summary>
/// The five lists are filtered views of _talents, filled once in the constructor.
/// </summary>
public class TalentHolder
{
    public List<ITalentSkillAdd> _skillAdders { get; private set; }
    public List<ITalentSkillRemove> _skillRemover { get; private set; }
    public List<ITalentSkillMod> _skillModifiers { get; private set; }
    public List<ITalentHitresultLink> _hitresAdders { get; private set; }
    public List<ITalentHitresultMod> _hitresModifiers { get; private set; }

    private List<TalentBase> _talents;

    public TalentHolder(CSVData.CSVTalent tableData, int level)
    {
        _talents = new List<TalentBase>();

        // Index i lets each talent pick its own unit from the row; only the two hitresult-modify
        // kinds also take the level. Values without a case, such as the BUFF and DEBUFF entries,
        // add nothing, and NONE only logs an error.
        for (int i = 0; i < tableData.ModifyType.Length; i++)
        {
            switch (tableData.ModifyType[i])
            {
                case (TALENT_TYPE.A_S):
                    _talents.Add(new TalentSkillAdd(i, tableData));
                    break;
                case (TALENT_TYPE.C_S):
                    _talents.Add(new TalentSkillChange(i, tableData));
                    break;
                case (TALENT_TYPE.M_S):
                    _talents.Add(new TalentSkillModify(i, tableData));
                    break;
                case (TALENT_TYPE.A_S_H):
                    _talents.Add(new TalentAddSkillHitresult(i, tableData));
                    break;
                case (TALENT_TYPE.M_S_H):
                    _talents.Add(new TalentModifySkillHitresult(i, tableData, level));
                    break;
                case (TALENT_TYPE.A_P_H):
                    _talents.Add(new TalentAddProjectileHitresult(i, tableData));
                    break;
                case (TALENT_TYPE.M_P_H):
                    _talents.Add(new TalentModifyProjectileHitresult(i, tableData, level));
                    break;
                case (TALENT_TYPE.NONE):
                    Debug.LogError("텔런트 데이터 없음");
                    break;
            }
        }
        // TalentSkillChange implements two of these interfaces, so it lands in both _skillAdders
        // and _skillRemover.
        _skillAdders = ListUtility.PickSpecificSubtype<TalentBase, ITalentSkillAdd>(_talents);
        _skillRemover = ListUtility.PickSpecificSubtype<TalentBase, ITalentSkillRemove>(_talents);
        _skillModifiers = ListUtility.PickSpecificSubtype<TalentBase, ITalentSkillMod>(_talents);
        _hitresAdders = ListUtility.PickSpecificSubtype<TalentBase, ITalentHitresultLink>(_talents);
        _hitresModifiers = ListUtility.PickSpecificSubtype<TalentBase, ITalentHitresultMod>(_talents);
    }

    /// <summary>
    /// Concatenates the list matching T from each holder in order; a null input returns null, and
    /// any T other than the five handled interfaces returns an empty list.
    /// </summary>
    public static List<T> ExtractTalentInterface<T>(List<TalentHolder> talents)
        where T : ITalentBase
    {
        List<T> ret = new List<T>();
        Type type = typeof(T);

        if (talents == null)
            return null;

        if (type == typeof(ITalentSkillAdd))
        {
            for (int i = 0; i < talents.Count; i++)
            {
                ret.AddRange(talents[i]._skillAdders.Cast<T>());
            }
        }
        else if (type == typeof(ITalentSkillRemove))
        {
            for (int i = 0; i < talents.Count; i++)
            {
                ret.AddRange(talents[i]._skillRemover.Cast<T>());
            }
        }
        else if (type == typeof(ITalentSkillMod))
        {
            for (int i = 0; i < talents.Count; i++)
            {
                ret.AddRange(talents[i]._skillModifiers.Cast<T>());
            }
        }
        else if (type == typeof(ITalentHitresultLink))
        {
            for (int i = 0; i < talents.Count; i++)
            {
                ret.AddRange(talents[i]._hitresAdders.Cast<T>());
            }
        }
        else if (type == typeof(ITalentHitresultMod))
        {
            for (int i = 0; i < talents.Count; i++)
            {
                ret.AddRange(talents[i]._hitresModifiers.Cast<T>());
            }
        }

        return ret;
    }

    public enum TALENT_TYPE
    {
        NONE = 0,
        BUFF_PRODUCT,
        BUFF_SUM,
        DEBUFF_PRODUCT,
        DEBUFF_SUM,
        A_S,
        A_S_H,
        A_P_H,
        M_S,
        M_S_H,
        M_P_H,
        C_S
    }
}
