/// <summary>
/// Opens the guild create dialog. IsCreate defaults to true and is fixed at construction.
/// </summary>
public class DialogDataGuildCreate : DialogData
{
    public bool IsCreate { get; private set; }

    public DialogDataGuildCreate(bool isCreate = true)        
        : base(DialogType.GuildCreate)
    {
        IsCreate = isCreate;
    }
}
