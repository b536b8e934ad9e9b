/*
 * Carries the signup member context that the change position dialog works on.
 */
using Ignite.DataBind.Data;

public class DialogDataGuildChangePosition : DialogData
{
    public GuildSignupMemberContext Member { get; private set; }

    public DialogDataGuildChangePosition(GuildSignupMemberContext member)
        : base(DialogType.GuildChangePosition)
    {
        Member = member;
    }
}
