/*
 * Inherited base bound to DialogGuildJoininMemberManageContext drives this dialog entirely.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerGuildJoininMemberManage : DialogControllerWithContext<DialogGuildJoininMemberManageContext>
{
}
