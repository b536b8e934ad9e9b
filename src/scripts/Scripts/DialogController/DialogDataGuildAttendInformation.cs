/// <summary>
/// Parameterless data that opens the guild attend information dialog.
/// </summary>
public class DialogDataGuildAttendInformation : DialogData
{
    public DialogDataGuildAttendInformation()
        : base(DialogType.GuildAttendInformation)
    {
    }
}
