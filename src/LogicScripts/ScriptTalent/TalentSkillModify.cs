/// <summary>
/// Stores its own reference to the table row alongside what the base class receives.
/// </summary>
internal class TalentSkillModify : TalentBase
{
    private CSVData.CSVTalent tableData;

    public TalentSkillModify(int idx, CSVData.CSVTalent tableData)
        : base(idx, tableData)
    {
        this.tableData = tableData;
    }
}
