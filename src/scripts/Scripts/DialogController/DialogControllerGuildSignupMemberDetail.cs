/*
 * Binds the guild signup member detail dialog to its context through the base.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerGuildSignupMemberDetail : DialogControllerWithContext<DialogGuildSignupMemberDetailContext>
{
}
