/*
 * Dialog controller that takes all its behaviour from the base class, bound to
 * DialogEquipmentReforgeContext.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerEquipmentReforge : DialogControllerWithContext<DialogEquipmentReforgeContext>
{
}
