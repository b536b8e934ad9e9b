/*
 * Uses the same registration as TalentModifyProjectileHitresult, but matches hit units by
 * HitresultId instead of ProjectileId. Apply then passes the stored level to
 * ApplyHitresultModifier for hit data whose HitResultId equals the target.
 */
using System.Collections.Generic;
using UnityEngine;
using ER;

public class TalentModifySkillHitresult : TalentBase, ITalentHitresultMod
{
    int talentLevel = 1;

    public TalentModifySkillHitresult(int idx, CSVData.CSVTalent tableData, int level)
        : base(idx, tableData)
    {
        talentLevel = level;
    }

    void ITalentHitresultMod.Mod(Dictionary<string, CharacterSkill> skills)
    {
        // A missing source skill means nothing is registered.
        if (skills.ContainsKey(CurrentTalentUnit.Source) == false)
            return;

        CharacterSkill skill = skills[CurrentTalentUnit.Source];

        for (int i = 0; i < skill.HitResultUnits.Count; i++)
        {
            if (skill.HitResultUnits[i].HitresultId == CurrentTalentUnit.Target)
                skill.HitResultUnits[i].Moders.Add(this);
        }

        // Linked hitresults aimed at the target also get this modifier, once per matching linker,
        // so duplicates in Moders are possible.
        for (int i = 0; i < skill.HitResultUnits.Count; i++)
        {
            for (int j = 0; j < skill.HitResultUnits[i].Linkers.Count; j++)
            {
                ITalentHitresultLink linker = skill.HitResultUnits[i].Linkers[j];
                if (linker.GetTargetId() == CurrentTalentUnit.Target)
                    skill.HitResultUnits[i].Moders.Add(this);
            }
        }
    }

    /// <summary>
    /// Only hit data whose id equals the target is modified.
    /// </summary>
    void ITalentHitresultMod.Apply(HitDataBase _data)
    {
        if (_data.HitResultId == CurrentTalentUnit.Target)
            _data.ApplyHitresultModifier(CurrentTalentUnit, talentLevel);
    }

    public string GetDebugText()
    {
        return ("HR 변경 : ").ToRich(new Color(0.1f, 0.4f, 0f)) + CurrentTalentUnit.Target;
    }
}
