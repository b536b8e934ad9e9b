/// <summary>
/// Parameterless data object that opens the guild main dialog.
/// </summary>
public class DialogDataGuildMain : DialogData
{
    public DialogDataGuildMain()
        : base(DialogType.GuildMain)
    {
    }
}
