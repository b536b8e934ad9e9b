/*
 * Gets all of its behavior from the base, bound to DialogGuildChatContext.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerGuildChat : DialogControllerWithContext<DialogGuildChatContext>
{
}
