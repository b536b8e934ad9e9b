/// <summary>
/// Base for talents: stores the talent table and a row index, and returns that row as
/// CurrentTalentUnit.
/// </summary>
public abstract class TalentBase
{
    private CSVData.CSVTalent _tableData;
    protected CSVData.TalentUnit CurrentTalentUnit
    {
        get
        {
            return _tableData.TalentUnits[IdxInTable];
        }
    }
    public int IdxInTable
    {
        get;
        private set;
    }

    public TalentBase(int idx, CSVData.CSVTalent tableData)
    {   
        _tableData = tableData;
        IdxInTable = idx;
    }
}
