/*
 * Material info dialog controller, driven entirely by its context-bound generic base.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerMaterialInfo : DialogControllerWithContext<DialogMaterialInfoContext>
{
}
