/*
 * Consumable info dialog controller; all of its behavior comes from the context-bound generic
 * base.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerConsumableInfo : DialogControllerWithContext<DialogConsumableInfoContext>
{
}
