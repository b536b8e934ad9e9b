/*
 * Swaps skills: Delete drops the Source key from the skill dictionary, and Add gives the caster
 * the Target skill instead.
 */
using System.Collections.Generic;

public class TalentSkillChange : TalentBase, ITalentSkillAdd, ITalentSkillRemove
{
    public TalentSkillChange(int idx, CSVData.CSVTalent tableData)
        : base(idx, tableData)
    { }

    void ITalentSkillRemove.Delete(ref Dictionary<string, CharacterSkill> skills)
    {
        skills.Remove(CurrentTalentUnit.Source);
    }

    void ITalentSkillAdd.Add(CharacterBase caster)
    {
        caster.AddSkill(CurrentTalentUnit.Target);
    }
}
