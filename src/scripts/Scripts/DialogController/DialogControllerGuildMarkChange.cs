/*
 * Guild mark change dialog whose logic lives in the generic context base.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerGuildMarkChange : DialogControllerWithContext<DialogGuildMarkChangeContext>
{
}
