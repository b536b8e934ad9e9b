/// <summary>
/// Grants the caster the skill named by this talent unit's Source.
/// </summary>
public class TalentSkillAdd : TalentBase, ITalentSkillAdd
{
    public TalentSkillAdd(int idx, CSVData.CSVTalent tableData)
        : base(idx, tableData)
    { }

    void ITalentSkillAdd.Add(CharacterBase caster)
    {
        caster.AddSkill(CurrentTalentUnit.Source);
    }
}
