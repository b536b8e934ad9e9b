/// <summary>
/// Carries one tip table row and a DisableButton flag, both fixed at construction.
/// </summary>
public class DialogDataTip : DialogData
{
    public CSVData.TipData Data { get; private set; }
    
    public bool DisableButton { get; private set; }

    public DialogDataTip(CSVData.TipData data, bool disable) : base(DialogType.Tip)
    {
        Data = data;
        DisableButton = disable;
    }
}
