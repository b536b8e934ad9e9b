/*
 * The guild list dialog runs wholly through the base, typed by DialogGuildListContext.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerGuildList : DialogControllerWithContext<DialogGuildListContext>
{
}
