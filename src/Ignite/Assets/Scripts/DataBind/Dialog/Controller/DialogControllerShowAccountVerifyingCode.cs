/*
 * Dialog controller that takes all its behaviour from the base class, bound to
 * DialogShowAccountVerifyingCodeContext.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerShowAccountVerifyingCode : DialogControllerWithContext<DialogShowAccountVerifyingCodeContext>
{
}
