/*
 * Carries the GuildContext shown by the guild detail dialog, set once.
 */
using Ignite.DataBind.Data;

public class DialogDataGuildDetail : DialogData
{
    public GuildContext Guild { get; private set; }

    public DialogDataGuildDetail(GuildContext guild)
        : base(DialogType.GuildDetail)
    {
        Guild = guild;
    }
}
