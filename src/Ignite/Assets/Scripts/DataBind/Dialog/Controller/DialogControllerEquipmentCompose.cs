/*
 * Dialog controller that takes all its behaviour from the base class, bound to
 * DialogEquipmentComposeContext.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerEquipmentCompose : DialogControllerWithContext<DialogEquipmentComposeContext>
{
}
