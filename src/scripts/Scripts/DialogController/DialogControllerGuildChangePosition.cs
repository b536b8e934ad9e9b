/*
 * Links the guild change position dialog to its data-bound context class.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerGuildChangePosition : DialogControllerWithContext<DialogGuildChangePositionContext>
{
}
