/*
 * A talent that chains an extra hit result onto a skill. Link registers it on each unit of the
 * Source skill whose hit result id equals the Target's MasterHitresult. When that unit's data is
 * built, Apply adds Target to the additional ids, so HitResultBase runs it alongside the master.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// 스킬의 결과에 히트리졸트를 추가하는 탤런트
/// </summary>
public class TalentAddSkillHitresult : TalentBase, ITalentHitresultLink, ITalentBase
{
    public TalentAddSkillHitresult(int idx, CSVData.CSVTalent tableData) 
        : base(idx, tableData)
    {
    }

    void ITalentHitresultLink.Link(Dictionary<string, CharacterSkill> skills)
    {
        if (!skills.ContainsKey(CurrentTalentUnit.Source))
        {
            return;
        }

        var targetSkill = skills[CurrentTalentUnit.Source];
        for (int i = 0; i < targetSkill.HitResultUnits.Count; ++i)
        {
            // Matches the unit's own hit result id. The projectile variant matches the id found
            // through the unit's projectile instead.
            if (targetSkill.HitResultUnits[i].HitresultId == GameDataManager.Instance.GetHitResult(CurrentTalentUnit.Target).MasterHitresult)
            {
                targetSkill.HitResultUnits[i].Linkers.Add(this);
            }
        }
    }

    string ITalentHitresultLink.GetTargetId()
    {
        return CurrentTalentUnit.Target;
    }

    void ITalentHitresultLink.Apply(HitDataBase _data)
    {
        // Checked again against the data, so the extra id is added only to the master's own data.
        if (_data.HitResultId == GameDataManager.Instance.GetHitResult(CurrentTalentUnit.Target).MasterHitresult)
        {
            _data.AdditionHitResultIds.Add(CurrentTalentUnit.Target);
        }
    }

    public string GetDebugText()
    {
        return "HR 추가 : ".ToRich(new Color(0.1f, 0.3f, 0.0f)) + CurrentTalentUnit.Target;
    }
}
