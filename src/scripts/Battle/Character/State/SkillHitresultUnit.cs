/*
 * One timed step of a skill. After Fireframes keyframes, it targets the characters that match
 * ApplyConditions and runs its hit result, its projectile or both. Talents add themselves to
 * Linkers and Moders, and HitResultBase.ApplyTalent runs these on the data built for this unit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillHitresultUnit
{
    public SkillHitresultUnit(string skillId, int fireframes, string hitresultId, List<CastConditionBase> applyCon, string projId)
    {
        this.skillName = skillId;
        this.Fireframes = fireframes;
        this.ApplyConditions = applyCon;
        this.HitresultId = hitresultId;
        this.ProjectileId = projId;

        // Both lists start empty so talents can add themselves after construction. The private
        // setters keep callers from replacing them.
        Linkers = new List<ITalentHitresultLink>();
        Moders = new List<ITalentHitresultMod>();
    }

    public string skillName
    {
        get;
        private set;
    }

    /// <summary>
    /// 발동프레임 -> 스킬 시작후 몇 프레임 후에 발동되는 것인가?
    /// </summary>
    public int Fireframes
    {
        get;
        private set;
    }

    public string HitresultId
    {
        get;
        private set;
    }

    public SKILL.CONDITION_TARGET HitreultConditionTarget
    {
        get;
        private set;
    }
    SKILL.CONDITION_TYPE HitresultConditionType
    {
        get;
        set;
    }

    string HitresultConditionTypeDetail
    {
        get;
        set;
    }

    public string ProjectileId
    {
        get;
        private set;
    }

    public List<CastConditionBase> ApplyConditions
    {
        get;
        private set;
    }

    public List<ITalentHitresultLink> Linkers
    {
        get;
        private set;
    }

    public List<ITalentHitresultMod> Moders
    {
        get;
        private set;
    }
}
