/*
 * Passes one signup member context to the member detail dialog. It is set once, in the
 * constructor.
 */
using Ignite.DataBind.Data;

public class DialogDataGuildSignupMemberDetail : DialogData
{
    public GuildSignupMemberContext Member { get; private set; }

    public DialogDataGuildSignupMemberDetail(GuildSignupMemberContext member)
        : base(DialogType.GuildSignupMemberDetail)
    {
        Member = member;
    }
}
