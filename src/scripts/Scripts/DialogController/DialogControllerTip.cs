/*
 * Tip dialog driven entirely by the base bound to DialogTipContext.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerTip : DialogControllerWithContext<DialogTipContext>
{
}
