/// <summary>
/// Parameterless data object that opens the guild chat dialog.
/// </summary>
public class DialogDataGuildChat : DialogData
{
    public DialogDataGuildChat()
        : base(DialogType.GuildChat)
    {
    }
}
