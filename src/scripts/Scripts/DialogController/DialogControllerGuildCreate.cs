/*
 * Generic base bound to DialogGuildCreateContext supplies every behavior of this dialog.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerGuildCreate : DialogControllerWithContext<DialogGuildCreateContext>
{
}
