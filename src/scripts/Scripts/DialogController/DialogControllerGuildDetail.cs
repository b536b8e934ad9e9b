/*
 * Ties the guild detail dialog to its context through the generic base.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerGuildDetail : DialogControllerWithContext<DialogGuildDetailContext>
{
}
