/// <summary>
/// Parameterless data that opens the join-in member management dialog.
/// </summary>
public class DialogDataGuildJoininMemberManage : DialogData
{
    public DialogDataGuildJoininMemberManage()
        : base(DialogType.GuildJoininMemberManage)
    {
    }
}
