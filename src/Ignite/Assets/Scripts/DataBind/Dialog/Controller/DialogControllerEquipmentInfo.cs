/*
 * Dialog controller that takes all its behaviour from the base class, bound to
 * DialogEquipmentInfoContext.
 */
using Ignite.DataBind.Dialog;

public class DialogControllerEquipmentInfo : DialogControllerWithContext<DialogEquipmentInfoContext>
{
}
