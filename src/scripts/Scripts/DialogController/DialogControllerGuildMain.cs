/*
 * Lets the generic base drive the guild main dialog with its context.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerGuildMain : DialogControllerWithContext<DialogGuildMainContext>
{
}
